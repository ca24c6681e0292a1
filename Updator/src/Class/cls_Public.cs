using System.ServiceProcess;

namespace Updator.Class
{
    /// <summary>
    /// The Windows services the products install; the updater stops them before it copies the
    /// update and starts again those that were running.
    /// </summary>
    public static class cls_Public
    {
        public static ServiceController ServiceBelroro_Public = new ServiceController("ServiceBelroro_Public");
        public static ServiceController ServiceBelroro_Online = new ServiceController("ServiceBelroro_Online");
        public static ServiceController ServiceBelroro_TcpClient = new ServiceController("ServiceBelroro_TcpClient");
        public static ServiceController ServiceBelroro_PushZKT = new ServiceController("ServiceBelroro_PushZKT");
        public static ServiceController ServiceBelroro_Suprema = new ServiceController("ServiceBelroro_Suprema");
        public static ServiceController ServiceBelroro_Timmy = new ServiceController("ServiceBelroro_Timmy");
        public static ServiceController ServiceBelroro_TrustOne = new ServiceController("ServiceBelroro_TrustOne");
        public static ServiceController ServiceBelroro_Virdi = new ServiceController("ServiceBelroro_Virdi");
        public static ServiceController ServiceBelroro_ZKT = new ServiceController("ServiceBelroro_ZKT");
    }
}
