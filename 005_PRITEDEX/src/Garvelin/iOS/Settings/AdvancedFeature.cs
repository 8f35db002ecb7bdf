namespace Garvelin.iOS.Settings
{
    /// <summary>
    /// Base of the configured features that carry their own settings (launch buttons, launch URL,
    /// journey log export format); FeatureSettings lists them as its special features.
    /// </summary>
    public abstract class AdvancedFeature
    {
    }
}
