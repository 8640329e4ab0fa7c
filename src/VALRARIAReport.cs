namespace WPFExcelReport
{
    /// <summary>
    /// The document's report. VALRARIA keeps a field of it and calls nothing on it.
    /// </summary>
    public class VALRARIAReport
    {
    }
}
