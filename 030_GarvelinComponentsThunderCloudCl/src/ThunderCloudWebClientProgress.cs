/*
 * Progress report carrying the caller's userState plus total and current counts.
 */
namespace Garvelin.Components.ThunderCloud.Client
{
    public class ThunderCloudWebClientProgress : IThunderCloudWebClientProgress
    {
        public object UserState { get; set; }

        public int Total { get; set; }

        public int Current { get; set; }
    }
}
