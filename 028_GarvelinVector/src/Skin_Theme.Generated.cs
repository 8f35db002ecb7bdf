using System.Xml.Serialization;


/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17020")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class Skin_Theme {
    
    private string nameField;
    
    private string backColorField;
    
    private Skin_Pen skin_PenField;
    
    private Skin_ThemeStyle[] styleField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string BackColor {
        get {
            return this.backColorField;
        }
        set {
            this.backColorField = value;
        }
    }
    
    /// <remarks/>
    public Skin_Pen Skin_Pen {
        get {
            return this.skin_PenField;
        }
        set {
            this.skin_PenField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Style")]
    public Skin_ThemeStyle[] Style {
        get {
            return this.styleField;
        }
        set {
            this.styleField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17020")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Skin_Pen {
    
    private string colourField;
    
    private byte alphaField;
    
    private float widthField;
    
    private LineStyle styleField;
    
    private bool innerField;

    public Skin_Pen() {
        this.alphaField = ((byte)(255));
        this.widthField = ((float)(1));
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Colour {
        get {
            return this.colourField;
        }
        set {
            this.colourField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(255)]
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public byte Alpha {
        get {
            return this.alphaField;
        }
        set {
            this.alphaField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(1F)]
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float Width {
        get {
            return this.widthField;
        }
        set {
            this.widthField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(LineStyle.Solid)]
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public LineStyle Style {
        get {
            return this.styleField;
        }
        set {
            this.styleField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(false)]
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool Inner {
        get {
            return this.innerField;
        }
        set {
            this.innerField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17020")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Skin_Brush {
    
    private string colourField;
    
    private byte alphaField;
    
    private bool hatchField;

    public Skin_Brush() {
        this.alphaField = ((byte)(255));
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Colour {
        get {
            return this.colourField;
        }
        set {
            this.colourField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(255)]
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public byte Alpha {
        get {
            return this.alphaField;
        }
        set {
            this.alphaField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(false)]
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool Hatch {
        get {
            return this.hatchField;
        }
        set {
            this.hatchField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17020")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Skin_Font {
    
    private int fontSizeField;
    
    private TextDecoration textDecorationField;

    public Skin_Font() {
        this.fontSizeField = 10;
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(10)]
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int FontSize {
        get {
            return this.fontSizeField;
        }
        set {
            this.fontSizeField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(global::TextDecoration.Normal)]
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public TextDecoration TextDecoration {
        get {
            return this.textDecorationField;
        }
        set {
            this.textDecorationField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17020")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Skin_ThemeStyle {
    
    private int styleIdField;
    
    private string styleNameField;
    
    private string textColourField;
    
    private int textSizeField;
    
    private bool textSizeSpecifiedField;
    
    private string textSurroundColourField;
    
    private int textMaxResolutionField;
    
    private bool textMaxResolutionSpecifiedField;
    
    private int textMinResolutionField;
    
    private bool textMinResolutionSpecifiedField;
    
    private int zIndexField;
    
    private Skin_ThemeStylePolyLine[] polyLineField;
    
    private Skin_ThemeStylePolygon[] polygonField;
    
    private Skin_ThemeStylePolygonShape[] polygonShapeField;
    
    private Skin_ThemeStyleShape[] shapeField;
    
    private Skin_ThemeStyleText[] textField;
    
    private Skin_ThemeStyleImage[] imageField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int StyleId {
        get {
            return this.styleIdField;
        }
        set {
            this.styleIdField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string StyleName {
        get {
            return this.styleNameField;
        }
        set {
            this.styleNameField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string TextColour {
        get {
            return this.textColourField;
        }
        set {
            this.textColourField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int TextSize {
        get {
            return this.textSizeField;
        }
        set {
            this.textSizeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public virtual bool TextSizeSpecified {
        get {
            return this.textSizeSpecifiedField;
        }
        set {
            this.textSizeSpecifiedField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string TextSurroundColour {
        get {
            return this.textSurroundColourField;
        }
        set {
            this.textSurroundColourField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int TextMaxResolution {
        get {
            return this.textMaxResolutionField;
        }
        set {
            this.textMaxResolutionField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public virtual bool TextMaxResolutionSpecified {
        get {
            return this.textMaxResolutionSpecifiedField;
        }
        set {
            this.textMaxResolutionSpecifiedField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int TextMinResolution {
        get {
            return this.textMinResolutionField;
        }
        set {
            this.textMinResolutionField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public virtual bool TextMinResolutionSpecified {
        get {
            return this.textMinResolutionSpecifiedField;
        }
        set {
            this.textMinResolutionSpecifiedField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.Xml.Serialization.XmlAttributeAttribute("Z-Index")]
    public int ZIndex {
        get {
            return this.zIndexField;
        }
        set {
            this.zIndexField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("PolyLine")]
    public Skin_ThemeStylePolyLine[] PolyLine {
        get {
            return this.polyLineField;
        }
        set {
            this.polyLineField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Polygon")]
    public Skin_ThemeStylePolygon[] Polygon {
        get {
            return this.polygonField;
        }
        set {
            this.polygonField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("PolygonShape")]
    public Skin_ThemeStylePolygonShape[] PolygonShape {
        get {
            return this.polygonShapeField;
        }
        set {
            this.polygonShapeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Shape")]
    public Skin_ThemeStyleShape[] Shape {
        get {
            return this.shapeField;
        }
        set {
            this.shapeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Text")]
    public Skin_ThemeStyleText[] Text {
        get {
            return this.textField;
        }
        set {
            this.textField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Image")]
    public Skin_ThemeStyleImage[] Image {
        get {
            return this.imageField;
        }
        set {
            this.imageField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17020")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Skin_ThemeStylePolyLine {
    
    private int maxResolutionField;
    
    private int minResolutionField;
    
    private Skin_Pen skin_PenField;

    public Skin_ThemeStylePolyLine() {
        this.maxResolutionField = 20;
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(20)]
    [System.Xml.Serialization.XmlAttributeAttribute("Max-Resolution")]
    public int MaxResolution {
        get {
            return this.maxResolutionField;
        }
        set {
            this.maxResolutionField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.Xml.Serialization.XmlAttributeAttribute("Min-Resolution")]
    public int MinResolution {
        get {
            return this.minResolutionField;
        }
        set {
            this.minResolutionField = value;
        }
    }
    
    /// <remarks/>
    public Skin_Pen Skin_Pen {
        get {
            return this.skin_PenField;
        }
        set {
            this.skin_PenField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17020")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Skin_ThemeStylePolygon {
    
    private int maxResolutionField;
    
    private int minResolutionField;
    
    private bool clipField;
    
    private Skin_Brush skin_BrushField;
    
    private Skin_Pen skin_PenField;

    public Skin_ThemeStylePolygon() {
        this.maxResolutionField = 20;
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(20)]
    [System.Xml.Serialization.XmlAttributeAttribute("Max-Resolution")]
    public int MaxResolution {
        get {
            return this.maxResolutionField;
        }
        set {
            this.maxResolutionField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.Xml.Serialization.XmlAttributeAttribute("Min-Resolution")]
    public int MinResolution {
        get {
            return this.minResolutionField;
        }
        set {
            this.minResolutionField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(false)]
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool Clip {
        get {
            return this.clipField;
        }
        set {
            this.clipField = value;
        }
    }
    
    /// <remarks/>
    public Skin_Brush Skin_Brush {
        get {
            return this.skin_BrushField;
        }
        set {
            this.skin_BrushField = value;
        }
    }
    
    /// <remarks/>
    public Skin_Pen Skin_Pen {
        get {
            return this.skin_PenField;
        }
        set {
            this.skin_PenField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17020")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Skin_ThemeStylePolygonShape {
    
    private int maxResolutionField;
    
    private int minResolutionField;
    
    private Skin_ThemeStylePolygonShapePoint[] pointField;
    
    private Skin_Brush skin_BrushField;
    
    private Skin_Pen skin_PenField;

    public Skin_ThemeStylePolygonShape() {
        this.maxResolutionField = 20;
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(20)]
    [System.Xml.Serialization.XmlAttributeAttribute("Max-Resolution")]
    public int MaxResolution {
        get {
            return this.maxResolutionField;
        }
        set {
            this.maxResolutionField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.Xml.Serialization.XmlAttributeAttribute("Min-Resolution")]
    public int MinResolution {
        get {
            return this.minResolutionField;
        }
        set {
            this.minResolutionField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Point")]
    public Skin_ThemeStylePolygonShapePoint[] Point {
        get {
            return this.pointField;
        }
        set {
            this.pointField = value;
        }
    }
    
    /// <remarks/>
    public Skin_Brush Skin_Brush {
        get {
            return this.skin_BrushField;
        }
        set {
            this.skin_BrushField = value;
        }
    }
    
    /// <remarks/>
    public Skin_Pen Skin_Pen {
        get {
            return this.skin_PenField;
        }
        set {
            this.skin_PenField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17020")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Skin_ThemeStylePolygonShapePoint {
    
    private int xField;
    
    private int yField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int X {
        get {
            return this.xField;
        }
        set {
            this.xField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int Y {
        get {
            return this.yField;
        }
        set {
            this.yField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17020")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Skin_ThemeStyleShape {
    
    private ShapeType shapeTypeField;
    
    private int widthField;
    
    private int heightField;
    
    private int maxResolutionField;
    
    private int minResolutionField;
    
    private Skin_Brush skin_BrushField;
    
    private Skin_Pen skin_PenField;

    public Skin_ThemeStyleShape() {
        this.maxResolutionField = 20;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public ShapeType ShapeType {
        get {
            return this.shapeTypeField;
        }
        set {
            this.shapeTypeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int Width {
        get {
            return this.widthField;
        }
        set {
            this.widthField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int Height {
        get {
            return this.heightField;
        }
        set {
            this.heightField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(20)]
    [System.Xml.Serialization.XmlAttributeAttribute("Max-Resolution")]
    public int MaxResolution {
        get {
            return this.maxResolutionField;
        }
        set {
            this.maxResolutionField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.Xml.Serialization.XmlAttributeAttribute("Min-Resolution")]
    public int MinResolution {
        get {
            return this.minResolutionField;
        }
        set {
            this.minResolutionField = value;
        }
    }
    
    /// <remarks/>
    public Skin_Brush Skin_Brush {
        get {
            return this.skin_BrushField;
        }
        set {
            this.skin_BrushField = value;
        }
    }
    
    /// <remarks/>
    public Skin_Pen Skin_Pen {
        get {
            return this.skin_PenField;
        }
        set {
            this.skin_PenField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17020")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Skin_ThemeStyleText {
    
    private int xOffsetField;
    
    private int yOffsetField;
    
    private int maxResolutionField;
    
    private int minResolutionField;
    
    private Skin_Brush skin_BrushField;
    
    private Skin_Font skin_FontField;

    public Skin_ThemeStyleText() {
        this.maxResolutionField = 20;
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.Xml.Serialization.XmlAttributeAttribute("X-Offset")]
    public int XOffset {
        get {
            return this.xOffsetField;
        }
        set {
            this.xOffsetField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.Xml.Serialization.XmlAttributeAttribute("Y-Offset")]
    public int YOffset {
        get {
            return this.yOffsetField;
        }
        set {
            this.yOffsetField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(20)]
    [System.Xml.Serialization.XmlAttributeAttribute("Max-Resolution")]
    public int MaxResolution {
        get {
            return this.maxResolutionField;
        }
        set {
            this.maxResolutionField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.Xml.Serialization.XmlAttributeAttribute("Min-Resolution")]
    public int MinResolution {
        get {
            return this.minResolutionField;
        }
        set {
            this.minResolutionField = value;
        }
    }
    
    /// <remarks/>
    public Skin_Brush Skin_Brush {
        get {
            return this.skin_BrushField;
        }
        set {
            this.skin_BrushField = value;
        }
    }
    
    /// <remarks/>
    public Skin_Font Skin_Font {
        get {
            return this.skin_FontField;
        }
        set {
            this.skin_FontField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17020")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Skin_ThemeStyleImage {
    
    private int xOffsetField;
    
    private int yOffsetField;
    
    private int widthField;
    
    private int heightField;
    
    private string filenameField;
    
    private int maxResolutionField;
    
    private int minResolutionField;

    public Skin_ThemeStyleImage() {
        this.maxResolutionField = 20;
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.Xml.Serialization.XmlAttributeAttribute("X-Offset")]
    public int XOffset {
        get {
            return this.xOffsetField;
        }
        set {
            this.xOffsetField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.Xml.Serialization.XmlAttributeAttribute("Y-Offset")]
    public int YOffset {
        get {
            return this.yOffsetField;
        }
        set {
            this.yOffsetField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int Width {
        get {
            return this.widthField;
        }
        set {
            this.widthField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int Height {
        get {
            return this.heightField;
        }
        set {
            this.heightField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Filename {
        get {
            return this.filenameField;
        }
        set {
            this.filenameField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(20)]
    [System.Xml.Serialization.XmlAttributeAttribute("Max-Resolution")]
    public int MaxResolution {
        get {
            return this.maxResolutionField;
        }
        set {
            this.maxResolutionField = value;
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.Xml.Serialization.XmlAttributeAttribute("Min-Resolution")]
    public int MinResolution {
        get {
            return this.minResolutionField;
        }
        set {
            this.minResolutionField = value;
        }
    }
}
