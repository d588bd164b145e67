/*
 * Settings for one video or audio element: its source id, looping, volume percent and whether the
 * sound is spatialized.
 */
namespace PanoramaVideoDemo.Model
{
    /// 代表了video畫面的模型
    public class VideoContentModel
    {
        /// 無參數的建構子，在序列化和反序列化的時候使用
        public VideoContentModel()
        {
            //預設的設置
            this.videoLoop = false;
            // Defaults are no looping, full volume of 100 percent and spatialized audio on.
            this.videoVolumePercent = 100;

            this.audioSpatialize = true;
        }

        /// 建構子
        public VideoContentModel(int sourceId) : this()
        {
            // The parameterless constructor runs first, so these defaults still apply.
            this.videoSourceId = sourceId;
        }

        //影片資源的索引
        public int videoSourceId { get; set; }
        //影片是否會循環播放
        public bool videoLoop { get; set; }
        //影片的音量
        public int videoVolumePercent { get; set; }

        /// Audio model專用選項
        /// 是否要開啟spatializing
        public bool audioSpatialize { get; set; }
    }
}
