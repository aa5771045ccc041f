/*
 * Empty exception type with only a parameterless constructor and no message.
 */
using System;
using UnityEngine;

public class NotSupportedException : Exception
{
    public NotSupportedException() { }

}
