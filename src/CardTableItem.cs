/*
 * Empty card table item; all behaviour comes from TDUITableItem.
 */
using UnityEngine;

public class CardTableItem : TDUITableItem {
}
