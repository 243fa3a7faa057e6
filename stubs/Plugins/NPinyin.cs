// A stand-in for the NPinyin library (not served on NuGet), written from its one caller,
// ShowPageView: a full dictionary would outgrow it, so the text is returned as it is.
namespace NPinyin
{
    public static class Pinyin
    {
        public static string GetPinyin(string text)
        {
            return text;
        }
    }
}
