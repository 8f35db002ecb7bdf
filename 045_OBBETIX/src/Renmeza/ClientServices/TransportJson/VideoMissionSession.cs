/*
 * Pairs a mission id with a session id, sent as missionId and sessionId.
 */
using System.Runtime.Serialization;

namespace Renmeza.ClientServices.TransportJson
{
  [DataContract]
  public class VideoMissionSession
  {
    [DataMember(Name = "missionId")]
    public string MissionId { get; set; }

    [DataMember(Name = "sessionId")]
    public string SessionId { get; set; }
  }
}
