// 替身(stand-in)：接收赤字发票上传的发票平台在本机无法获得，此程序代替它供本机运行与测试。
// 只监听本机回环地址(localhost)，端口取第一个参数，上传文件存放目录取第二个参数(默认 uploads)。
// 每次上传(POST ?taxcode=税号)按税号存为 <税号>.txt 并打印一行；缺少税号时答 400。
using System;
using System.IO;
using System.Net;
using System.Text;

namespace UploadServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            string dir = args.Length > 1 ? args[1] : "uploads";
            Directory.CreateDirectory(dir);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("上传服务器替身已启动，端口：" + args[0] + "，目录：" + Path.GetFullPath(dir));
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string taxCode = context.Request.QueryString["taxcode"];
                string answer = "OK";
                if (string.IsNullOrEmpty(taxCode))
                {
                    context.Response.StatusCode = 400;
                    answer = "缺少税号";
                }
                else
                {
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    File.WriteAllText(Path.Combine(dir, taxCode + ".txt"), body);
                    Console.WriteLine(DateTime.Now + " 收到上传，税号：" + taxCode + "，发票：" + body.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length + "张");
                }
                Console.Out.Flush();
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
