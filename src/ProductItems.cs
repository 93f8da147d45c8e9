/*
 * A table item that adds nothing; its content property forwards straight to the base class.
 */
using UnityEngine;

public class ProductItems : TDUITableItem
{
    public override object content
    {
        set { base.content = value; }
        get { return base.content; }
    }
}
