/*
 * Identifies each third party the service can check, install or uninstall. The SQL Server Express
 * 2014 entry appears three times under different prefixes.
 */
namespace CymeNia.Installation.ThirdParty
{
    public enum ThirdParties
    {
        AmbirDs687IdCardScanner,
        AmbirDs687ixIdCardScanner,
        DigitalPersonaFingerprint,
        DymoLabelPrinter,
        EpsonReceiptPrinter,
        MotorolaCoreScanner,
        SignaturePad,
        Way2CallDialer,
        SqlServerLocalDb2012,
        SqlServerLocalDb2014,
        ClSqlServerExpress2014,
        TtSqlServerExpress2014,
        KlSqlServerExpress2014
    }
}
