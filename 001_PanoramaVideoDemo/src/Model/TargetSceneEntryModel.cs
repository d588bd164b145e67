namespace PanoramaVideoDemo.Model
{
    /// 場景的資料模型
    /// 主要做法是類似播放清單那種感覺，在切換場景的時候不會將Session清除
    public class TargetSceneEntryModel
    {
        /// 無參數的建構子，在序列化和反序列化的時候使用
        public TargetSceneEntryModel() { }

        /// Media Scene Id
        public int targetSceneId { get; set; }

        /// <summary>
        /// 從第幾MS開始播放
        /// 預設為0 (從頭開始播放)
        /// 此選項只對Audio和Video有效
        /// </summary>
        public int targetSceneStartTimeMs { get; set; }
    }
}
