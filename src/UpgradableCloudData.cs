/*
 * One row of a balance sheet: a name and up to ten level prices, which AbilitiesShop copies onto
 * an UpgradableAbility.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UpgradableCloudData
{
    public string name;
    public int level1, level2, level3, level4, level5, level6, level7, level8, level9, level10;

    /// <summary>
    /// Returns the leading positive prices and stops at the first zero or negative value. Example:
    /// 100, 250, 0, 400 gives [100, 250], and a level1 of 0 gives an empty array.
    /// </summary>
    public int[] Prices()
    {
        var values = new List<int>();
        if (level1 > 0) values.Add(level1); else return values.ToArray();
        if (level2 > 0) values.Add(level2); else return values.ToArray();
        if (level3 > 0) values.Add(level3); else return values.ToArray();
        if (level4 > 0) values.Add(level4); else return values.ToArray();
        if (level5 > 0) values.Add(level5); else return values.ToArray();
        if (level6 > 0) values.Add(level6); else return values.ToArray();
        if (level7 > 0) values.Add(level7); else return values.ToArray();
        if (level8 > 0) values.Add(level8); else return values.ToArray();
        if (level9 > 0) values.Add(level9); else return values.ToArray();
        if (level10 > 0) values.Add(level10); else return values.ToArray();
        return values.ToArray();
    }
}
