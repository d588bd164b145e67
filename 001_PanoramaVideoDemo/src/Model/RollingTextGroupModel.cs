/*
 * Immutable entry of a chain of rotating loading texts. Each text stays on screen for
 * milliSeconds, 5000 by default, and nextId names the entry that follows it; 0 is the default when
 * there is no next entry.
 */
namespace PanoramaVideoDemo.Model
{
    public class RollingTextGroupModel
    {
        #region Const
        public const int TIME_DEFAULT_TEXT_STAY = 5000;
        #endregion

        #region Properties
        public int id { get; private set; }
        public int nextId { get; private set; }
        public string textContent { get; private set; }
        public int milliSeconds { get; private set; }
        #endregion

        #region Constructors
        public RollingTextGroupModel(int _id, string content, int timeMS = TIME_DEFAULT_TEXT_STAY, int _nextId = 0)
        {
            this.id = _id;
            this.textContent = content;
            this.milliSeconds = timeMS;
            this.nextId = _nextId;
        }
        #endregion
    }
}
