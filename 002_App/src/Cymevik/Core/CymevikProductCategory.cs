/*
 * Product category codes with fixed numeric values from 0 to 6.
 */
namespace Cymevik.Core;

public enum CymevikProductCategory
{
	HUK = 0,
	HCP = 1,
	HMD = 2,
	HMP = 3,
	CUS = 4,
	HMM = 5,
	HBS = 6
}
