/// <summary>
/// Zoom the table camera is asked to apply through TableCamZoomEvent.
/// </summary>
public enum TableCamZoomType
{
    ZoomIn,
    ZoomOut
}
