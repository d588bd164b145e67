/*
 * Describes one media file on the server and picks the URL to download for a requested quality.
 * After deserialization, the single-field quality URLs of older server versions are copied into
 * the urls map unless that map already holds a raw entry. GetUrlStruct pairs a URL with a local
 * file name made from id, quality and name, and with a known size or 0. GetAppropriateURL tries
 * the requested quality first and otherwise uses the quality that MediaQualityHelperService
 * chooses. MediaSourceUrlStruct treats two entries as equal when their URLs match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PanoramaVideoDemo.Service;
using UnityEngine;

#pragma warning disable 0618

namespace PanoramaVideoDemo.Model
{
    /// <summary>
    /// Media item keyed by id; urls and fileSizes map each quality to its address and byte size.
    /// </summary>
    public class MediaSourceData
    {
        #region Properties && Data From JSON

        #region Normal
        public int id { get; set; }
        public string name { get; set; }
        public DateTime createDate { get; set; }
        public MediaSourceType sourceType { get; set; }
        public string sourceSubType { get; set; }
        public MediaViewType viewType { get; set; }
        public MediaStereoType stereoType { get; set; }
        public Dictionary<string, string> viewParameter { get; set; }

        /// <summary>
        /// Key is system defined MediaQualityType enum. If API Server introduces new quality type, this enum will also must be updated accordingly.
        /// </summary>
        public Dictionary<MediaQualityType, string> urls { get; set; }

        /// <summary>
        /// Key is system defined MediaQualityType enum. If API Server introduces new quality type, this enum will also must be updated accordingly.
        /// </summary>
        public Dictionary<MediaQualityType, long> fileSizes { get; set; }
        #endregion

        #region OBSOLETE Internal Data Handler / Do not use!!!
        /// <summary>
        /// Receives legacy per-quality URL fields from older servers; only OnDeserialized reads
        /// them, and it moves them into urls.
        /// </summary>
        [Obsolete]
        public string raw { internal get; set; }

        [Obsolete]
        public string type4K { internal get; set; }

        [Obsolete]
        public string type3K { internal get; set; }

        [Obsolete]
        public string typeFullHD { internal get; set; }

        [Obsolete]
        public string typeHD { internal get; set; }
        #endregion
        #endregion

        #region Constructors

        /// <summary>
        /// Both maps start empty so lookups work even when the JSON leaves them out.
        /// </summary>
        public MediaSourceData()
        {
            // For JSON Deserialize
            urls = new Dictionary<MediaQualityType, string>();
            fileSizes = new Dictionary<MediaQualityType, long>();
        }

        /// <summary>
        /// Dots in the file name are replaced so that "clip.v2.mp4" becomes "clip_v2_mp4";
        /// viewParameter is created only for sphere and cube views and stays null otherwise.
        /// </summary>
        public MediaSourceData(int _id, MediaSourceType _sourceType, string _fileName, MediaViewType _viewType, MediaStereoType _stereoType) : this()
        {
            id = _id;
            if (!string.IsNullOrEmpty(_fileName))
                name = _fileName.Replace(".", "_");
            else
                name = string.Empty;
            sourceType = _sourceType;
            viewType = _viewType;
            stereoType = _stereoType;
            if (_viewType == MediaViewType.sphere || _viewType == MediaViewType.cube)
            {
                viewParameter = new Dictionary<string, string>();
            }
        }

        public MediaSourceData(int _id, MediaSourceType _sourceType, string _fileName, DateTime _createDate, string _fileSubType, MediaViewType _viewType, MediaStereoType _stereoType) : this(_id, _sourceType, _fileName, _viewType, _stereoType)
        {
            createDate = _createDate;
            sourceSubType = _fileSubType;
        }
        #endregion

        #region Deserialization Method
        /// <summary>
        /// The legacy copy runs only when urls has no raw key, and any non-empty legacy field then
        /// overwrites the entry for its quality.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            // Converting Deprecated 5-Quality Data From Version 3.0/4.0 Server
            if (this.urls == null)
                this.urls = new Dictionary<MediaQualityType, string>();

            if (!this.urls.ContainsKey(MediaQualityType.raw))
            {// If there's no 'raw' data from the server, we assume that the server is Version 3 or 4, which uses deprecated 5-quality urls input.

                if (!string.IsNullOrEmpty(this.raw))
                    this.urls[MediaQualityType.raw] = this.raw;

                if (!string.IsNullOrEmpty(this.type4K))
                    this.urls[MediaQualityType.res4k] = this.type4K;

                if (!string.IsNullOrEmpty(this.type3K))
                    this.urls[MediaQualityType.res3k] = this.type3K;

                if (!string.IsNullOrEmpty(this.typeFullHD))
                    this.urls[MediaQualityType.resFullHD] = this.typeFullHD;

                if (!string.IsNullOrEmpty(this.typeHD))
                    this.urls[MediaQualityType.resHD] = this.typeHD;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// For id 12 named "intro", res4k video gives "12_res4k_intro.mp4", while raw quality or a
        /// non-video source gives "12_raw_intro" with no extension, because extension stays null.
        /// </summary>
        public string GetFileName(MediaQualityType targetQuality)
        {
            string extension = null;

            if (this.sourceType == MediaSourceType.video)
            { // VIDEO
                if (targetQuality == MediaQualityType.res2k ||
                    targetQuality == MediaQualityType.res3k ||
                    targetQuality == MediaQualityType.res4k ||
                    targetQuality == MediaQualityType.resFullHD ||
                    targetQuality == MediaQualityType.resHD
                )
                    extension = ".mp4";
            }
            return string.Format("{0}_{1}_{2}{3}",
                id,
                targetQuality,
                this.name,
                extension
                );
        }

        /// <summary>
        /// Returns the shared Empty struct when the quality has no URL; a missing size becomes 0.
        /// </summary>
        public MediaSourceUrlStruct GetUrlStruct(MediaQualityType targetQuality)
        {
            if (!this.urls.ContainsKey(targetQuality))
                return MediaSourceUrlStruct.Empty;

            long targetFileSize = 0;
            if (this.fileSizes.ContainsKey(targetQuality))
                targetFileSize = this.fileSizes[targetQuality];

            return new MediaSourceUrlStruct(this.urls[targetQuality], GetFileName(targetQuality), targetFileSize);
        }

        public string[] GetAllUrls()
        {
            return urls.Values.ToArray();
        }

        /// <summary>
        /// Keeps the order of the requested qualities and drops the ones with no URL or an empty
        /// URL, so the result can be empty.
        /// </summary>
        public MediaSourceUrlStruct[] GetAppropriateURLGroup(params MediaQualityType[] qualityTypes)
        {
            var result = new List<MediaSourceUrlStruct>();
            foreach (var qualityType in qualityTypes)
            {
                if (!this.urls.ContainsKey(qualityType))
                    continue;

                var urlStruct = this.GetUrlStruct(qualityType);
                if (urlStruct.IsUrlValid())
                    result.Add(urlStruct);
            }

            return result.ToArray();
        }

        /// <summary>
        /// An entry that exists but holds an empty URL counts as missing and triggers the fallback.
        /// </summary>
        public MediaSourceUrlStruct GetAppropriateURL(MediaQualityType customQuality = MediaQualityType.raw)
        {
            // Check if searched quality is valid
            if (this.urls.ContainsKey(customQuality) && !string.IsNullOrEmpty(this.urls[customQuality]))
            {
                return this.GetUrlStruct(customQuality);
            }

            if (AppFeatureOption.LogOptions.MEDIASOURCE_SELECTION_WARNING)
                Debug.LogWarningFormat("MediaSourceData.GetAppropriateURL(): Appropriate URL not found, looking for other quality, id={0} selectedType={1}", this.id, customQuality);

            // If the queried quality has no URL found, get the appropriate URL
            return GetUrlStruct(MediaQualityHelperService.GetQuality_MainMedia(this, customQuality));
        }
        #endregion
    }

    /// <summary>
    /// URL, local file name and byte size for one download.
    /// </summary>
    public struct MediaSourceUrlStruct : IEquatable<MediaSourceUrlStruct>
    {
        public string url;
        public string fileName;
        public long fileSize;

        /// <summary>
        /// Shared value with an empty URL, so IsUrlValid is false for it.
        /// </summary>
        public static MediaSourceUrlStruct Empty = new MediaSourceUrlStruct(string.Empty, string.Empty, 0);

        public MediaSourceUrlStruct(string url, string fileName, long fileSize)
        {
            this.url = url;
            this.fileName = fileName;
            this.fileSize = fileSize;
        }

        public bool IsUrlValid()
        {
            return !string.IsNullOrEmpty(this.url);
        }

        /// <summary>
        /// Equality and the hash code use only the URL, so two structs with the same URL but
        /// different file names count as equal.
        /// </summary>
        public bool Equals(MediaSourceUrlStruct other)
        {
            return string.Equals(url, other.url);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is MediaSourceUrlStruct && Equals((MediaSourceUrlStruct)obj);
        }

        public override int GetHashCode()
        {
            return (url != null ? url.GetHashCode() : 0);
        }

        public override string ToString()
        {
            return string.Format("fileName={0}, url={1}", fileName, url);
        }
    }
}
