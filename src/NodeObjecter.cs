/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using UnityEngine;

public class NodeObjecter
{
    public NodeObjecter() { }
}
