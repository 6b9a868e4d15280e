/*
 * Seven internal values: Default followed by six numbered kinds.
 */
using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  internal enum ImapResponseMsgType {

    Default,

    Kind1,

    Kind2,

    Kind3, 

    Kind4, 

    Kind5, 

    Kind6

  }

}
