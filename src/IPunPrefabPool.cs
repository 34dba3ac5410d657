/*
 * Contract for pools that create objects by prefab id and destroy them.
 */
using UnityEngine;


public interface IPunPrefabPool
{
    
    
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

    
    
    void Destroy(GameObject gameObject);
}
