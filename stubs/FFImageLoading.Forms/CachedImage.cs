// Stand-in for the FFImageLoading.Forms package, written for this app (members the app uses only).
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// An Image whose downloaded pictures are kept in the image cache: whenever its source is a
    /// URL, caching is switched on for at least <see cref="MinimumCacheValidity"/>, so list cells
    /// that show the same picture again do not download it again.
    /// </summary>
    public class CachedImage : Image
    {
        private static readonly TimeSpan MinimumCacheValidity = TimeSpan.FromDays(30);

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == SourceProperty.PropertyName && Source is UriImageSource uriSource)
            {
                uriSource.CachingEnabled = true;
                if (uriSource.CacheValidity < MinimumCacheValidity)
                {
                    uriSource.CacheValidity = MinimumCacheValidity;
                }
            }
        }
    }
}
