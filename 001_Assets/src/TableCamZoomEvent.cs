/// <summary>
/// Plain event, not derived from AbstractEvent, carrying a camera zoom type.
/// </summary>
public class TableCamZoomEvent {

	public TableCamZoomType zoomType;

	public TableCamZoomEvent (TableCamZoomType zoomType) {
		this.zoomType = zoomType;
	}
}
