/*
 * Holds the editable data for one thermal profile segment: its name, cycle count, segment type,
 * melt settings, state flags and an ordered list of time/temperature points. Each point carries a
 * temperature, a time in seconds, flags saying whether data is acquired on the ramp, the plateau
 * or both, and optional marker info. The copy constructor gives the new segment its own point
 * list, and the other two constructors start with an empty list. Every property is a plain get/set
 * with no validation, so callers must keep the values consistent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Agilent.Instrumentation.Framework.UI.UIThermalProfile
{
    public class UIThermalProfileSegment
    {
        #region Member Variables
        private bool blnEnabled;


        private bool blnIsNewSegment;


        private bool blnPlateauAdded;


        private bool blnPlateauRemoved;


        private bool blnIsError;


        private object objTag;


        private List<TimeTemperaturePair> ltSegmentContent;


        private string strSegmentName;


        private int intCycleCount;

        private SegmentType m_SegType;

        private float m_dblMeltResolution;

        private int m_iMeltSoakTime;

        #endregion

        #region ctors
        /// <summary>
        /// Type is left at HotStart because it is the enum's zero value. The name is null and the
        /// cycle count is 0 until they are set.
        /// </summary>
        public UIThermalProfileSegment()
        {
            this.ltSegmentContent = new List<TimeTemperaturePair>();
            this.blnEnabled = true;
        }


        /// <summary>
        /// Type, MeltResolution, MeltSoakTime, PlateauAdded and PlateauRemoved are not copied and
        /// keep their defaults. IsEnabled is set to true whatever p holds. Passing a null p throws
        /// NullReferenceException.
        /// </summary>
        public UIThermalProfileSegment(UIThermalProfileSegment p)
        {
            this.blnEnabled = true;
            this.blnIsNewSegment = p.blnIsNewSegment;
            this.blnIsError = p.blnIsError;
            this.objTag = p.objTag;
            // Copies the point list and its points, so adding, removing or editing points on one
            // segment does not change the other.
            this.ltSegmentContent = p.ltSegmentContent == null ? null : p.ltSegmentContent.ConvertAll(x => new TimeTemperaturePair
            {
                m_dblTemperature = x.m_dblTemperature,
                m_dlbTime = x.m_dlbTime,
                AquiredData = x.AquiredData,
                Marker = x.Marker
            });
            this.strSegmentName = p.strSegmentName;
            this.intCycleCount = p.CycleCount;
        }


        /// <summary>
        /// Only the name, the cycle count and the type are set here. Melt settings and flags keep
        /// their defaults.
        /// </summary>
        public UIThermalProfileSegment(string TitleText, int intCycleCount, SegmentType Type)
        {
            this.blnEnabled = true;
            this.strSegmentName = TitleText;
            this.ltSegmentContent = new List<TimeTemperaturePair>();
            this.intCycleCount = intCycleCount;
            m_SegType = Type;
        }
        #endregion

        #region public properties
        public bool IsEnabled
        {
            get { return this.blnEnabled; }
            set { this.blnEnabled = value; }
        }


        /// <summary>
        /// The attribute only tells designers and serializers what the default is. The field is
        /// false anyway because bool fields start out false.
        /// </summary>
        [DefaultValue(false)]
        public bool IsNewSegment
        {
            get { return this.blnIsNewSegment; }
            set { this.blnIsNewSegment = value; }
        }


        public bool PlateauAdded
        {
            get { return this.blnPlateauAdded; }
            set { this.blnPlateauAdded = value; }
        }


        public bool PlateauRemoved
        {
            get { return this.blnPlateauRemoved; }
            set { this.blnPlateauRemoved = value; }
        }


        public bool IsError
        {
            get { return this.blnIsError; }
            set { this.blnIsError = value; }
        }


        public object Tag
        {
            get { return this.objTag; }
            set { this.objTag = value; }
        }


        /// <summary>
        /// The getter returns the live list, so changes made through it change this segment. The
        /// setter swaps in the caller's list as is, including null.
        /// </summary>
        public List<TimeTemperaturePair> SegmentContent
        {
            get { return this.ltSegmentContent; }
            set { this.ltSegmentContent = value; }
        }


        public string SegmentName
        {
            get { return this.strSegmentName; }
            set { this.strSegmentName = value; }
        }


        public int CycleCount
        {
            get { return this.intCycleCount; }
            set { this.intCycleCount = value; }
        }

        public SegmentType Type
        {
            get { return this.m_SegType; }
            set { this.m_SegType = value; }
        }

        public float MeltResolution
        {
            get { return this.m_dblMeltResolution; }
            set { this.m_dblMeltResolution = value; }
        }

        public int MeltSoakTime
        {
            get { return this.m_iMeltSoakTime; }
            set { this.m_iMeltSoakTime = value; }
        }
        #endregion

        public enum SegmentType
        {
            HotStart,
            Amplification,
            Melt,
            RT,
            UDG
        }
        /// <summary>
        /// Holds one point of the segment. The prefixed property names are public API, so renaming
        /// them breaks callers such as the copy constructor.
        /// </summary>
        public class TimeTemperaturePair
        {
            #region public properties

            private double dblTemperature;
            public double m_dblTemperature
            {
                get { return dblTemperature; }
                set { dblTemperature = value; }
            }

            private int dlbTime;
            /// <summary>
            /// Holds the point's time in whole seconds, as ToString reads it.
            /// </summary>
            public int m_dlbTime
            {
                get { return dlbTime; }
                set { dlbTime = value; }
            }

            private DataAquireType aType;
            public DataAquireType AquiredData
            {
                get { return aType; }
                set { aType = value; }
            }

            private MarkerInfo m_Marker;
            public MarkerInfo Marker
            {
                get { return m_Marker; }
                set { m_Marker = value; }
            }
            #endregion

            public override string ToString()
            {
                TimeSpan ts = TimeSpan.FromSeconds(m_dlbTime);
                string strTime;
                // Drops the leading hours only when they are zero. For example, 90 s gives
                // "00:01:30", which becomes "01:30", while 3700 s keeps "01:01:40".
                strTime = ((ts.Hours > 0) ? ts.ToString() : ts.ToString().Remove(0, 3));
                // The number is formatted with the current culture, so the decimal separator can
                // differ between machines.
                string strTemperature = m_dblTemperature + "°C";

                // Yields text such as "01:30,95°C,plateau". A value of 3 prints "all" because ALL
                // is a named member.
                return strTime + "," + strTemperature + "," + ((DataAquireType)AquiredData).ToString("G").ToLower();
            }
        }


        /// <summary>
        /// ALL equals RAMP | PLATEAU, so checking for both bits matches ALL.
        /// </summary>
        [Flags]
        public enum DataAquireType
        {
            NONE = 0,
            RAMP = 1,
            PLATEAU = 2,
            ALL = 3
        }

        /// <summary>
        /// Ties a point to Segment and Element numbers and an acquisition type. The type starts as
        /// NONE.
        /// </summary>
        public class MarkerInfo
        {
            #region public properties

            private int nSegment;
            public int Segment
            {
                get { return nSegment; }
                set { nSegment = value; }
            }

            private int nElement;
            public int Element
            {
                get { return nElement; }
                set { nElement = value; }
            }

            private DataAquireType type = DataAquireType.NONE;
            public DataAquireType Type
            {
                get { return type; }
                set { type = value; }
            }
            #endregion
        }
    }
}
