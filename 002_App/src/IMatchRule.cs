/// <summary>
/// A single yes-or-no check exposed through a parameterless IsMatch.
/// </summary>
public interface IMatchRule
{
    bool IsMatch();
}
