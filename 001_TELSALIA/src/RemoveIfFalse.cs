/*
 * Destroys the object at Awake when the named bool field of the saved Progress is false.
 */
using UnityEngine;
using System;
using System.Reflection;

public class RemoveIfFalse : MonoBehaviour
{
    public FieldInfo availableInfo;
    public string availableVariable;
    // Use this for initialization
    void Awake()
    {
        // With an empty name the object is kept.
        if (!String.IsNullOrEmpty(availableVariable))
        {
            // Looks up the public field by name through reflection.
            availableInfo = typeof(Progress).GetField(availableVariable);
            if (!((bool)availableInfo.GetValue(SaveObject.Get<Progress>())))
            {
                Destroy(gameObject);
            }
        }
    }
}
