namespace CymeNia.Common.Configuration
{
    public interface IConfigurationUpdaterSettings
    {
        bool IsConfigUpgradeRequired { get; set; }
    }
}
