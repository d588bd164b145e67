/*
 * Turns one API menu entry into a MenuElementItemDataModel, copying the target scene, title,
 * subtitle and cover image id.
 */
using PanoramaVideoDemo.UI;

namespace PanoramaVideoDemo.Model.ApiV5
{
    public class ApiSceneHotspotMenuElementModel
    {
        public int targetMediaId { get; set; }
        public int position { get; set; }
        public int startTime { get; set; }
        public bool enabled { get; set; }
        public string title { get; set; }
        public string subtitle { get; set; }
        /// <summary>
        /// Thumbnail image
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int coverUrl { get; set;}
        public bool streaming { get; set; }
        public bool download { get; set; }


        public MenuElementItemDataModel CreateMenuElement()
        {
            var item = new MenuElementItemDataModel(targetMediaId, title);
            // startTime is an integer here and goes into the Ms field unchanged, unlike the
            // hotspot attribute startTime.
            item.targetSceneEntry.targetSceneStartTimeMs = this.startTime;
            item.subtitle = this.subtitle;
            item.coverImageMediaId = this.coverUrl;

            return item;
        }
    }
}
