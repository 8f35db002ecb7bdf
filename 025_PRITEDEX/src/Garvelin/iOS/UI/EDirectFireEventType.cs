namespace Garvelin.iOS.UI
{
    /// <summary>
    /// What a direct fire event between two players records (AwesDirectFireEvent.EventType).
    /// </summary>
    public enum EDirectFireEventType
    {
        ShotFired = 0
    }
}
