/*
 * Throws when the scene contains more than one active object of the given type.
 */
using System;
using UnityEngine;

public class Util
{
    public static void CheckIfUniqueObject(Type type)
    {
        var objects = UnityEngine.Object.FindObjectsOfType(type);

        if (objects.Length > 1)
            throw new Exception("There is more than one " + type.Name + " in the scene!");
    }
}
