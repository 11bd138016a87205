/*
 * Callback type receiving the grid cell that was just disabled.
 */
namespace Our {
    public delegate void OnCellDisabledDelegate ( GridCell cell );
}
