/*
 * The store the app is published to; PublisherPlatformService picks the platform API from it.
 */
namespace Service.PublishPlatform
{
    public enum PublishPlatformType
    {
        GooglePlayStore,
    }
}
