namespace Bentley.Electrical.Data
{
    /// <summary>Delegate function.
    /// </summary>
	/// <param name="propertyName">The parameter name.</param>
    /// <returns>System settings</returns>
    public delegate object Delegate_SystemSettings(string propertyName);
}
