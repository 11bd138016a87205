/*
 * Callback type receiving the grid cell that was just enabled.
 */
namespace Our {
    public delegate void OnCellEnabledDelegate ( GridCell cell );
}
