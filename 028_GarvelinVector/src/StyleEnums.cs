using System;
using System.CodeDom.Compiler;

[Serializable]
[GeneratedCode("System.Xml", "4.0.30319.17020")]
public enum LineStyle
{
    Solid = 0,
    Dashed = 1,
    Dotted = 2
}

[Serializable]
[GeneratedCode("System.Xml", "4.0.30319.17020")]
public enum ShapeType
{
    Ellipse = 0,
    Rectangle = 1,
    Line = 2
}

[Serializable]
[GeneratedCode("System.Xml", "4.0.30319.17020")]
public enum TextDecoration
{
    Normal = 0,
    Bold = 1,
    Underline = 2,
    Italic = 3
}
