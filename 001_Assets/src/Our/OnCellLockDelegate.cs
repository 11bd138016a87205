/*
 * Callback for a cell lock, passing the instigator component and the locked cell.
 */
using UnityEngine;

namespace Our {
    public delegate void OnCellLockDelegate ( MonoBehaviour instigator, GridCell cell );
}
