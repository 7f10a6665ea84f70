/*
 * Prints the name of the unit whose database id is chosen in the inspector through the Id
 * attribute.
 */
using UnityEngine;

public class IdPropertyExample : MonoBehaviour
{
    [IdAttribute(typeof(UnitDatabase))]
    public int id;

    void Start()
    {
        print(DataManager.units[id].name);
    }
}
