/*
 * Unit database whose indexer searches entries for a matching id field, returning null when none
 * matches or the match is not UnitData. Every category reads "Main".
 */
using UnityEngine;

public class UnitDatabase : Database
{
    public new UnitData this[int id]
    {
        get
        {
            return entries.Find(e => e.id == id) as UnitData;
        }
    }

    public static UnitDatabase instance
    {
        get
        {
            return DataManager.units;
        }
    }

    public override string GetCategory(byte _index)
    {
        return "Main";
    }
}
