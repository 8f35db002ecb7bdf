namespace Foundation
{
    /// <summary>
    /// Tells a settings store where its folder is rooted and converts each value on its way to and
    /// from the file. Each conversion returns whether it worked together with the converted pair.
    /// </summary>
    public interface IStoreProvider
    {
        string GetStorePathRoot();

        (bool, NSDefaultsStore.KeyValuePair) EncryptSetting(NSDefaultsStore.KeyValuePair setting);

        (bool, NSDefaultsStore.KeyValuePair) DecryptSetting(NSDefaultsStore.KeyValuePair setting);
    }
}
