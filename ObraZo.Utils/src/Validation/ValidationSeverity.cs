namespace ObraZo.Utils.Validation
{
    /// <summary>
    /// How bad a validation issue is (the severities that the code uses).
    /// </summary>
    public enum ValidationSeverity
    {
        Error
    }
}
