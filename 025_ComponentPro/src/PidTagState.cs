/*
 * Internal four-value state sequence: Initial followed by three numbered steps.
 */
using ComponentPro.Globalization;




namespace ComponentPro {
	internal enum PidTagState {
		Initial,
		Step1,
		Step2,
		Step3
	}

}
