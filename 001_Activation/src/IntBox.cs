/// <summary>
/// Holds one int that callers read with GetValue and replace with SetValue.
/// </summary>
internal sealed class IntBox
{
    #region Variables

    private int m_elementH;

    #endregion Variables

    public int GetValue()
    {
        return m_elementH;
    }

    public void SetValue(int size)
    {
        m_elementH = size;
    }
}
