namespace Garvelin.Components.Video
{
    /// <summary>
    /// The body of an EyeSend request (IVideoService.UploadEyeSendRequest). No client code
    /// sets its fields.
    /// </summary>
    public class EyeSendRequestDTO
    {
    }
}
