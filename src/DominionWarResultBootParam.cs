/*
 * Holds one ViewType value, Login or Menu, for the code that reads it.
 */
using UnityEngine;

public class DominionWarResultBootParam
{
    public ViewType viewType;

    public enum ViewType
    {
        Login,
        Menu,
    }
}
