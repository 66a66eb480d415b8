// Anchors the ToolboxBitmap lookup: no namespace, so the attribute's resource name is used as it is.
internal class resfinder
{
}
