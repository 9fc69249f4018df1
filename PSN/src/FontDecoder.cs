/*
 * Turns a PostScript font dictionary into a decoder chosen by its FontType entry, with subclasses
 * supplying glyph drawing and width measurement through the abstract members. Construction reads
 * the dictionary's Encoding array once and keeps it, so later character codes are mapped to glyph
 * names through that stored array.
 */
using System;
using System.Linq;
using System.Text;

namespace PSN
{
    abstract class FontDecoder
    {
        TDict font = null;
        TArray encoding;

        internal abstract void BuildChar(ExecutionContext ps, int ch, bool render);
        internal abstract void CharWidth(ExecutionContext ps, int ch, out double x, out double y);


        /// <summary>
        /// Construct from a font dictionary
        /// </summary>
        /// <param name="font"></param>
        internal FontDecoder(TDict font)
        {
            // Check for the existence of an Encoding array, throw an exception if
            // it doesn't exist
            this.font = font;
            this.encoding = TArray.Cast(font.Get(new TName("Encoding", true)));
        }

        internal FontDecoder(FontDecoder fd)
        {
            this.font = fd.font;
        }

        public TDict Font
        {
            get
            {
                return font;
            }
        }

        /// <summary>
        /// FontType must be a number; the values 1 and 99 select their decoders, and every other
        /// value raises invalidfont.
        /// </summary>
        internal static FontDecoder CreateDecoder(TDict font)
        {
            int fonttype = TNumber.Cast(font.Get(new TName("FontType",true))).IntValue;
            switch (fonttype)
            {
                case 1:
                    return new Type1Decoder(font);
                case 99:
                    return new Type99Decoder(font);
            }

            throw new Stop(PostScriptError.invalidfont, "Decoder for font type " + fonttype + " not available");
        }

        internal TAny GetEncodingName(int index)
        {
            // Only the low byte of the code indexes the encoding, so code 0x141 looks up entry
            // 0x41 (65).
            return this.encoding.Get(index & 0xFF);
        }
    }
}
