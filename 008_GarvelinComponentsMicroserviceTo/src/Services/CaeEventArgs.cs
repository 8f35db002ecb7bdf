/*
 * Message payload for the LoginRequired event raised during access evaluation.
 */
namespace Garvelin.Components.Microservice.TokenExchange.Services
{
    public class CaeEventArgs
    {
        public string Message { get; set; }
    }
}
