// Stand-in of the game's server (ServerManager.DefaultURL), coupon act only: a POST with form fields
// act=5, coupon=<code>, title=<game> is answered in the XML ServerManager.ServerResult.Load parses.
// Usage: dotnet run --project stubs/CouponServer [PORT] CODE=rewardId:count ...
//   rewardId as OptionUI reads it: 1 = leaves (AddIap), 2 = gold (AddGold). Each code can be used once.
// Replies: <msg>1</msg> with the reward; 3 = code already used; 2 = unknown code; 0 = not a coupon request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

class Program
{
    static void Main(string[] args)
    {
        int port = 8089;
        Dictionary<string, string[]> codes = new Dictionary<string, string[]>();
        HashSet<string> used = new HashSet<string>();
        foreach (string arg in args)
        {
            int eq = arg.IndexOf('=');
            if (eq < 0)
                port = int.Parse(arg);
            else
                codes[arg.Substring(0, eq)] = arg.Substring(eq + 1).Split(':');
        }

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("Coupon server on http://127.0.0.1:" + port + "/ with " + codes.Count + " codes");

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                    form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
            }

            string act, code, reply;
            form.TryGetValue("act", out act);
            form.TryGetValue("coupon", out code);
            if (act != "5" || code == null)
                reply = "<result><msg>0</msg></result>";
            else if (used.Contains(code))
                reply = "<result><msg>3</msg><act v=\"5\"/></result>";
            else if (!codes.ContainsKey(code))
                reply = "<result><msg>2</msg><act v=\"5\"/></result>";
            else
            {
                used.Add(code);
                reply = "<result><msg>1</msg><act v=\"5\"><reward_list><reward id=\"" + codes[code][0] + "\" cnt=\"" + codes[code][1] + "\"/></reward_list></act></result>";
            }
            Console.WriteLine("act=" + act + " coupon=" + code + " -> " + reply);

            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
