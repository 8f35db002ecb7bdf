using System.CodeDom.Compiler;

namespace Garvelin.Common.ScratchCardService
{
    [GeneratedCode("System.Web.Services", "4.7.3056.0")]
    public delegate void ValidateScratchCardCompletedEventHandler(object sender, ValidateScratchCardCompletedEventArgs e);
}
