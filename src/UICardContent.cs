/*
 * An NGUI widget subclass with no members of its own.
 */
using UnityEngine;

public class UICardContent : UIWidget
{
}
