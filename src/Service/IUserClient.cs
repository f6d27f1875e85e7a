namespace Rendanix.Service
{
    /// <summary>用户服务客户端</summary>
    public interface IUserClient
    {
        /// <summary>设置当前用户头像</summary>
        Task<bool> UpdateAvatarAsync(string? url, CancellationToken cancellationToken = default);
        /// <summary>设置当前用户电子签名</summary>
        Task<bool> UpdateSignatureAsync(string? url, CancellationToken cancellationToken = default);
    }
}
