/*
 * Unit database entry with an appearance transform and a stat list for each level. It has no
 * component list and one fixed category, key "none" and id 0, and it ignores any category change.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class UnitData : DatabaseEntry
{
    public Transform appearance;
    public List<UnitLevelData> levels = new List<UnitLevelData>();

    public override List<ScriptableObject> ComponentList()
    {
        return null;
    }

    public override string GetCategoryKey()
    {
        return "none";
    }

    public override byte GetCategoryID()
    {
        return 0;
    }

    public override void SetCategory(byte _categoryID)
    {
        
    }
}

[Serializable]
public class UnitLevelData
{
    public List<Stat> stats = new List<Stat>();
}
