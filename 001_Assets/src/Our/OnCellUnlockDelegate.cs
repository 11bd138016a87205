/*
 * Callback for a cell unlock, passing the instigator component and the cell.
 */
using UnityEngine;

namespace Our {
    public delegate void OnCellUnlockDelegate ( MonoBehaviour instigator, GridCell cell );
}
