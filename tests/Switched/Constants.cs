namespace Plugin;

/// <summary>
/// The tests' copy of src/Constants.cs, with every switch on.
/// </summary>
internal static class Constants
{
    public const bool LogicTaxEnabled = true;
    public const bool LogicExtDataToClosedOrderEnabled = true;

    public const bool DejavooSilentPayEnabled = true;
    public const bool KeyboardTestEnabled = true;
    public const bool ChestnyZnakTestsEnabled = true;
    public const bool UserSessionChangedTests = true;
    public const bool SafeExternalDataTests = true;
}
