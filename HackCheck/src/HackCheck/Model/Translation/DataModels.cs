/*
 * Plain classes shaped like a translation response: a meta block with a status and messages, and a
 * data block holding the translated text; RootObject is empty.
 */
namespace HackCheck.Model.Translation
{
    public class Data
    {
        public string translatedText { get; set; }
    }

    public class Meta
    {
        public int status { get; set; }
        public string errorMessage { get; set; }
        public string customerMessage { get; set; }
    }

    public class TranslationModel
    {
        public Meta meta { get; set; }
        public Data data { get; set; }
    }

    #region cache models
    public class RootObject
    {
    }
    #endregion
}
