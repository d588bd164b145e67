/*
 * Enums of the data model. They are saved by name (StringEnumConverter in DataContainer's JSON
 * settings) and parsed from API strings by name, so the names are part of the data.
 */
namespace PanoramaVideoDemo.Model
{
    /// <summary>
    /// Media file quality; a better quality has a smaller value (raw is the best), unset is 0.
    /// The type_* names are those saved by older versions, mapped by AppUtility.ConvertMediaQualityType.
    /// </summary>
    public enum MediaQualityType
    {
        unset = 0,
        raw,
        res4k,
        res3k,
        res2k,
        resFullHD,
        resHD,
        thumb,
        type_4K,
        type_3k,
        type_fullHD,
        type_HD,
    }

    public enum MediaSourceType
    {
        unknown,
        video,
        image,
        audio,
        other,
    }

    public enum MediaViewType
    {
        unknown,
        none,
        sphere,
        cube,
    }

    /// <summary>
    /// The API conversion marks mono media none while the navigation reads mono: one value.
    /// </summary>
    public enum MediaStereoType
    {
        mono,
        leftRight,
        topBottom,
        none = mono,
    }

    public enum MediaViewTypeParameter
    {
        xAngle,
        yAngle,
    }

    /// <summary>
    /// Scene commands, declared in the order of the scene's control buttons (commandWithUI is sorted by value).
    /// A scene skips UNKNOWN start/end commands; none is dispatched and does nothing.
    /// </summary>
    public enum CommandType
    {
        none,
        backToHubSelector,
        back,
        home,
        previous,
        play,
        pause,
        playPause,
        forward,
        debugRefresh,
        clearWatchCount,
        UNKNOWN,
    }

    public enum MenuTemplate
    {
        @default,
    }
}
