// 桩：代替 Yitter.IdGenerator（本机的 NuGet 取不到该包）：唯一、递增的正长整数，线程安全。
namespace Yitter.IdGenerator
{
    /// <summary>ID 生成</summary>
    public static class YitIdHelper
    {
        // 以启动时刻为起点，重启后仍大于之前发出的 ID
        private static long _lastId = DateTime.UtcNow.Ticks;

        /// <summary>下一个 ID</summary>
        public static long NextId() => Interlocked.Increment(ref _lastId);
    }
}
