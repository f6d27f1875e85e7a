// 桩：代替大程序的用户服务（不在本模块内）：在内存中记下当前用户的头像与电子签名链接。
using Rendanix.Service;

namespace Rendanix.UserService
{
    /// <summary>用户服务客户端（内存）</summary>
    public class MemoryUserClient : IUserClient
    {
        /// <summary>当前用户头像链接</summary>
        public string? AvatarUrl { get; private set; }

        /// <summary>当前用户电子签名链接</summary>
        public string? SignatureUrl { get; private set; }

        /// <inheritdoc />
        public Task<bool> UpdateAvatarAsync(string? url, CancellationToken cancellationToken = default)
        {
            AvatarUrl = url;
            return Task.FromResult(url != null);
        }

        /// <inheritdoc />
        public Task<bool> UpdateSignatureAsync(string? url, CancellationToken cancellationToken = default)
        {
            SignatureUrl = url;
            return Task.FromResult(url != null);
        }
    }
}
