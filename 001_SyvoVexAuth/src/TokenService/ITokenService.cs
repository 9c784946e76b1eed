namespace SyvoVex.Auth.TokenService
{
    /// <summary>Keeps the refresh token between sign-ins.</summary>
    public interface ITokenService
    {
        void Save(string token);
        string Load();
        bool Exists();
    }
}
