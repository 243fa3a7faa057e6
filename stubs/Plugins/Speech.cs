// A stand-in for the native speech plug-in (a device and a recognition service), written from
// its caller, ShowPageView. Instead of a microphone it hears the text the host gives to Hear
// (the example's "say") and delivers it in pieces of two characters, ls set on the last.
using System.Collections.Generic;

public static class SpeechRecognizerPlugin
{
    static bool listening;

    public static void Recognizer()
    {
        listening = true;
    }

    public static void Hear(string text)
    {
        if (!listening)
        {
            return;
        }
        listening = false;
        int i = 0;
        do
        {
            var result = new RecognizerResult();
            for (int c = i; c < i + 2 && c < text.Length; c++)
            {
                result.ws.Add(new RecognizerResult.Ws());
                result.ws[result.ws.Count - 1].cw.Add(new RecognizerResult.Cw { w = text[c].ToString() });
            }
            i += 2;
            result.ls = i >= text.Length;
            if (AdsPlugin.OnRecognizerResult != null)
            {
                AdsPlugin.OnRecognizerResult(result);
            }
        }
        while (i < text.Length);
    }
}

public static class AdsPlugin
{
    public static System.Action<RecognizerResult> OnRecognizerResult;
}

public class RecognizerResult
{
    public List<Ws> ws = new List<Ws>();

    public bool ls;

    public class Ws
    {
        public List<Cw> cw = new List<Cw>();
    }

    public class Cw
    {
        public string w;
    }
}
