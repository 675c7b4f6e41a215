/// <summary>
/// Neither setter checks its value, so any count is accepted.
/// </summary>
internal sealed class ProgressState
{
    private int count;
    private bool active;

    public int GetCount()
    {
        return this.count;
    }

    public void SetCount(int count)
    {
        this.count = count;
    }

    public bool IsActive()
    {
        return this.active;
    }

    public void SetActive(bool active)
    {
        this.active = active;
    }
}
