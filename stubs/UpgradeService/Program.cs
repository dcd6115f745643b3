// Stand-in for the upgrade web service, whose real server can't be had. It answers the
// launcher's SOAP 1.1 posts on http://127.0.0.1:8731/ with the client version and the
// must-update flag given on its command line, e.g. `UpgradeService.exe 1.0.0.5 false`.
using System;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace UpgradeServiceStub
{
    /// <summary>
    /// 升级服务替身
    /// </summary>
    public static class Program
    {
        static void Main(string[] args)
        {
            Start(args[0], args[1]);
            Console.WriteLine("Upgrade service stand-in on http://127.0.0.1:8731/: version " + args[0] + ", must update " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// 开始监听，在后台线程中回答请求
        /// </summary>
        /// <param name="version">发布的客户端版本</param>
        /// <param name="mustUpdate">是否强制升级，"true"或"false"</param>
        /// <returns>监听器，Stop后停止服务</returns>
        public static HttpListener Start(string version, string mustUpdate)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8731/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                    Answer(context, version, mustUpdate);
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context, string version, string mustUpdate)
        {
            string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
            string operation = action.Substring(action.LastIndexOf('/') + 1);
            string body;
            if (operation == "GetEISClientVer" || operation == "GetIsMustUpdate")
            {
                string result = operation == "GetEISClientVer" ? version : mustUpdate;
                body = "<" + operation + "Response xmlns=\"http://tempuri.org/\"><" + operation + "Result>"
                    + SecurityElement.Escape(result) + "</" + operation + "Result></" + operation + "Response>";
            }
            else
            {
                context.Response.StatusCode = 500;
                body = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Unknown operation: "
                    + SecurityElement.Escape(operation) + "</faultstring></soap:Fault>";
            }
            byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + body + "</soap:Body></soap:Envelope>");
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
