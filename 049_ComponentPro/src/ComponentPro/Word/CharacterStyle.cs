/*
 * Style subclass that reports StyleType.CharacterStyle, narrows the inherited c_P4W to
 * CharacterStyle and clones through the base c_NV1.
 */
namespace ComponentPro.Word
{
    //Internal
    internal class CharacterStyle : Style
    {
        public new CharacterStyle c_P4W
        {
            get
            {
                // The as-cast yields null instead of throwing when the base value is some other
                // style kind.
                return base.c_P4W as CharacterStyle;
            }
        }

        public override StyleType StyleType
        {
            get
            {
                return StyleType.CharacterStyle;
            }
        }

        internal CharacterStyle(WordDocument doc)
            : base(doc)
        {

        }

        public override IStyle Clone()
        {
            return (IStyle)c_NV1();
        }
    }
}
