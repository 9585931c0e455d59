/*
 * Registers the system-wide save categories, each pairing a fresh Save instance with a FastPrefs
 * store at version 1. The purchase store alone gets the device identifier as its pass, which
 * FastPrefs hands to Cipher.Encode and Cipher.Decode when writing and reading.
 */
using Preference;

namespace SaveUtil
{
    public class SystemSaveDictionary : SaveDictionaryBase
    {
        public SystemSaveDictionary() : base() { }
        public SystemSaveDictionary(string name) : base(name) { }

        //コピペでプロジェクト専用辞書作成は出来ます
        protected override void Init(string name = "")
        {
            string path   = GetSaveFolderPath(name);

            Add(typeof(Save.Option),          new SaveSet(new Save.Option(),              new FastPrefs(path + "Option",          1)));
            Add(typeof(Save.SystemData),      new SaveSet(new Save.SystemData(),          new FastPrefs(path + "SystemData",      1)));
            Add(typeof(Save.GalleryData),     new SaveSet(new Save.GalleryData(),         new FastPrefs(path + "GalleryData",     1)));
            
            //hash は DeviceIDによるハックによる防止のため
            Add(typeof(Save.InPurchaseData),  new SaveSet(new Save.InPurchaseData(),      new FastPrefs(path + "InPurchaseData", Device.DeviceIdentifier.GetIdentifier(), 1)));
            //システムおこづかい
            Add(typeof(Save.SystemAllowance), new SaveSet(new Save.SystemAllowance(),     new FastPrefs(path + "SystemAllowance", 1)));
        }
    }
}
