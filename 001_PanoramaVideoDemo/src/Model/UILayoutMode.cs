/*
 * Direction in which a group of UI elements (the answers of a quiz) is laid out.
 */
namespace PanoramaVideoDemo.UI
{
    public enum UILayoutMode
    {
        Horizontal,
    }
}
