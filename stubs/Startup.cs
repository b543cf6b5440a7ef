// 替身(stand-in)：VelbeNix 的 Program.Main 用 q3uifC6dT931xg0UY6.Startup.Ushn1vyok(n) 取得一个被隐藏的字符串(日志配置文件名)，
// 原类不在本项目中。此替身不做任何解码，只把收到的数字以文本返回，让 Main 能运行；日志因此保持未配置。
namespace q3uifC6dT931xg0UY6
{
    internal static class Startup
    {
        internal static string Ushn1vyok(int n)
        {
            return n.ToString();
        }
    }
}
