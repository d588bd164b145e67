/*
 * Describes one interactive element placed on media: a type string, placement data and an optional
 * time window. The constructor that takes a type creates the placement data with no rotation and
 * an empty extra-data map, but it leaves the time data null until CreateTimeData is called.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace PanoramaVideoDemo.Model
{
    public class MediaInteractionDataModel
    {
        #region Properties
        /// <summary>
        /// The private setter with JsonProperty lets Json.NET restore the type while other code can
        /// set it only through the constructor.
        /// </summary>
        [JsonProperty]
        public string miType { get; private set; }

        [JsonProperty]
        public PhysicData miPhysicData;

        [JsonProperty]
        public TimeData miTimeData;

        public Dictionary<string, object> miAdditionalData; // Value can be only serializable type such as int/string/float/bool/<generalType>[]/List<generalType>/Dictionary<string,generalValue>
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves every member null; intended for deserialization.
        /// </summary>
        public MediaInteractionDataModel() { }

        public MediaInteractionDataModel(string _type)
        {
            miType = _type;

            miPhysicData = new PhysicData();
            miPhysicData.rotation = Quaternion.identity;

            miAdditionalData = new Dictionary<string, object>();
        } 
        #endregion

        #region Methods
        /// <summary>
        /// Requires miPhysicData to exist, as it does after the typed constructor or
        /// deserialization; a null rotation becomes the identity.
        /// </summary>
        public void SetPhysicData(Vector2 newPos, Vector3 newSize, float newDis, Quaternion? newQuaternion = null)
        {
            miPhysicData.position = newPos;
            miPhysicData.rotation = newQuaternion ?? Quaternion.identity;
            miPhysicData.size = newSize;
            miPhysicData.distance = newDis;
        }

        /// <summary>
        /// Replaces any earlier time data and derives the duration from the two times.
        /// </summary>
        public void CreateTimeData(int startMs, int endMs, bool isRelated = false)
        {
            miTimeData = new TimeData();
            miTimeData.startTimeMS = startMs;
            miTimeData.endTimeMS = endMs;
            miTimeData.isRelatedTime = isRelated;

            miTimeData.AutoSetDuration();
        }
        #endregion

        #region Internal Leaf Class
        public class PhysicData
        {
            public Vector2 position;
            public Vector3 size;
            public Quaternion rotation;
            public float distance;
        }

        public class TimeData
        {
            public int startTimeMS;
            public int endTimeMS;
            public int durationMS;
            public bool isRelatedTime;
            
            /// <summary>
            /// Clamps a reversed range to zero: start 2000 and end 500 give 0, while start 1000 and
            /// end 4000 give 3000.
            /// </summary>
            public void AutoSetDuration()
            {
                durationMS = endTimeMS - startTimeMS;
                if (durationMS < 0)
                    durationMS = 0;
            }
        } 
        #endregion
    }
}
