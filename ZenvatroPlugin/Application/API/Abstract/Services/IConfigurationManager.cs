namespace ZenvatroPlugin.Application.API.Abstract.Services;

/// <summary>Reads the add-in's settings.</summary>
public interface IConfigurationManager
{
    /// <summary>The value of setting <paramref name="name"/>, or an empty string.</summary>
    string GetSetting(string name);
}
