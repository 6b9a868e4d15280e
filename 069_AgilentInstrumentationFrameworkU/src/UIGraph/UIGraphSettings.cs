/*
 * Holds a graph's axis settings together with a ClearGraph flag. Setting either axis label,
 * YMaxValue, or any X range or point count sets ClearGraph to true. YMinValue and the scale, float
 * and mark-line flags leave ClearGraph unchanged. YMaxValue and YMinValue also reset the internal
 * working Y range, which internal code can move on its own through YMaxCurrent and YMinCurrent.
 */
namespace Agilent.Instrumentation.Framework.UI.UIGraph
{
	public class UIGraphSettings
	{
        bool m_ClearGraph;

		#region Properties

		#region Y-Axis Properties

		#region m_YAxisLabel

		private string m_YAxisLabel;

		/// <summary>
		/// Nothing in this class sets it back to false.
		/// </summary>
		public bool ClearGraph
		{
			get { return m_ClearGraph; }
			set { m_ClearGraph = value; }
		}
		public string YAxisLabel
		{
			get { return m_YAxisLabel; }
			set { m_YAxisLabel = value;
                ClearGraph = true; }
		}

		#endregion

		#region m_YMaxValue

		private float m_YMaxValue;

		public float YMaxValue
		{
			get
			{
				return m_YMaxValue;
			}
			set
			{
				// Setting the configured maximum also resets the working maximum to the same
				// value.
				m_YMaxValue = value;

				m_YMaxCurrent = value;

                ClearGraph = true;             
			}
		}

		#endregion

		#region m_YMinValue

		private float m_YMinValue;

		public float YMinValue
		{
			get
			{
				return m_YMinValue;
			}
			set
			{
				m_YMinValue = value;
				m_YMinCurrent = value;
			}
		}
		#endregion

		#region m_YCurrentMaxValue

		/// <summary>
		/// Working Y bounds. They are internal, so only this assembly can move them away from the
		/// configured values.
		/// </summary>
		private float m_YMaxCurrent;

		internal float YMaxCurrent
		{
			get
			{
				return m_YMaxCurrent;
			}
			set
			{
				m_YMaxCurrent = value;
			}
		}

		#endregion

		#region m_YCurrentMinValue

		private float m_YMinCurrent;

		internal float YMinCurrent
		{
			get
			{
				return m_YMinCurrent;
			}
			set
			{
				m_YMinCurrent = value;
			}
		}

		#endregion

		#region m_YAutoScale

		private bool m_YAutoScale;

		public bool YAutoScale
		{
			get
			{
				return m_YAutoScale;
			}
			set
			{
				m_YAutoScale = value;
			}
		}

		#endregion

		private float m_YGrowthFactor;

		public float YGrowthFactor
		{
			get
			{
				return m_YGrowthFactor;
			}
			set
			{
				// Values below 1 are clamped, so 0.5 stores 1. The field itself is 0 until the
				// property is first set.
				m_YGrowthFactor = (value < 1) ? 1f : value;
			}
		}

		#endregion

		#region X-Axis Properties

		#region m_XAxisLabel

		private string m_XAxisLabel;

		public string XAxisLabel
		{
			get
			{
				return m_XAxisLabel;
			}
			set
			{
				m_XAxisLabel = value;
                ClearGraph = true;
			}
		}

		#endregion

		#region m_XMaxValue

		private float m_XMaxValue;

		public float XMaxValue
		{
			get
			{
				return m_XMaxValue;
			}
			set
			{
				m_XMaxValue = value;
                ClearGraph = true;
			}
		}

		#endregion

		#region m_XMinValue

		private float m_XMinValue;

		public float XMinValue
		{
			get
			{
				return m_XMinValue;
			}
			set
			{
				m_XMinValue = value;
                ClearGraph = true;
			}
		}

		#endregion

		#region m_XTotalPoints

		private float m_XTotalPoints;

		public float XTotalPoints
		{
			get
			{
				return m_XTotalPoints;
			}
			set
			{
				m_XTotalPoints = value;
                ClearGraph = true;
			}
		}

		#endregion

		#region m_XAxisAllowFloat

		private bool m_XAxisAllowFloat;

		public bool XAxisAllowFloat
		{
			get
			{
				return m_XAxisAllowFloat;
			}
			set
			{
				m_XAxisAllowFloat = value;
			}
		}
		#endregion

		#region m_XStartFromZero

		private bool m_XStartFromZero;

		public bool XStartFromZero
		{
			get
			{
				return m_XStartFromZero;
			}
			set
			{
				m_XStartFromZero = value;
			}
		}
		#endregion

        #region m_XEndMarkLine

        private bool m_XEndMarkLine;

        public bool XEndMarkLine
        {
            get
            {
                return m_XEndMarkLine;
            }
            set
            {
                m_XEndMarkLine = value;
            }
        }
        #endregion

		#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// Starts with an inverted Y range, maximum negative infinity and minimum positive
		/// infinity, so any finite value lies above the maximum and below the minimum. Setting
		/// YMaxValue here also sets ClearGraph to true.
		/// </summary>
		public UIGraphSettings()
		{
			YMaxValue = float.NegativeInfinity;
			YMinValue = float.PositiveInfinity;
		}
		/// <summary>
		/// Copies through the setters. As a result ClearGraph ends up true whatever the source
		/// held, the working Y range resets to the source's configured limits rather than its
		/// current ones, and a source growth factor of 0 becomes 1.
		/// </summary>
		public UIGraphSettings(UIGraphSettings settings)
		{
			ClearGraph = settings.ClearGraph;

			YMaxValue = settings.YMaxValue;
			YMinValue = settings.YMinValue;
			YAutoScale = settings.YAutoScale;
			YGrowthFactor = settings.YGrowthFactor;
			YAxisLabel = settings.YAxisLabel;

			XMaxValue = settings.XMaxValue;
			XMinValue = settings.XMinValue;
			XTotalPoints = settings.XTotalPoints;
			XAxisAllowFloat = settings.XAxisAllowFloat;
			XAxisLabel = settings.XAxisLabel;

			XStartFromZero = settings.XStartFromZero;

            XEndMarkLine = settings.XEndMarkLine;
		}
		#endregion
	}
}
