/*
 * Supplies a read-only list of IMatchRule instances through GetRules.
 */
using System.Collections.Generic;

public interface IMatchRuleProvider
{
    IReadOnlyList<IMatchRule> GetRules();
}
