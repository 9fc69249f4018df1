using System;

namespace PSN
{
    /// <summary>
    /// Holds what all execution contexts share: the output device, global virtual memory and the
    /// system, global and font dictionaries. systemdict holds every operator.
    /// </summary>
    public class Interpreter
    {
        private Device device;
        private VirtualMemory globalmemory;
        private TDict systemdict;
        private TDict globaldict;
        private TDict fontdirectory;

        /// <summary>
        /// The device is only stored. It is neither cleared nor reset here, because a device may
        /// end interpretation from Clear and PageDone.
        /// </summary>
        public Interpreter(Device d)
        {
            device = d;
            globalmemory = new VirtualMemory(true);
            systemdict = new TDict(globalmemory, 400);
            globaldict = new TDict(globalmemory, 10);
            fontdirectory = new TDict(globalmemory, 10);

            OpControl.Register(this);
            OpStack.Register(this);
            OpMatrix.Register(this);
            OpPath.Register(this);
            OpPaint.Register(this);
            OpGraphicState.Register(this);
            OpDevice.Register(this);
            OpFont.Register(this);
            OpMisc.Register(this);
            OpParameters.Register(this);
            OpMath.Register(this);
            OpStringDictArray.Register(this);
            OpAttrib.Register(this);
            OpFile.Register(this);
            OpVM.Register(this);
            OpResource.Register(this);

            systemdict.Put(new TName("systemdict", true), systemdict);
            systemdict.Put(new TName("globaldict", true), globaldict);
            systemdict.Put(new TName("FontDirectory", true), fontdirectory);
            systemdict.Put(new TName("true", true), new TBool(true));
            systemdict.Put(new TName("false", true), new TBool(false));
            systemdict.Put(new TName("StandardEncoding", true), CreateEncoding(standardencoding));
        }

        public Device Device
        {
            get { return device; }
        }

        public VirtualMemory GlobalMemory
        {
            get { return globalmemory; }
        }

        public TDict SystemDict
        {
            get { return systemdict; }
        }

        public TDict GlobalDict
        {
            get { return globaldict; }
        }

        public TDict FontDirectory
        {
            get { return fontdirectory; }
        }

        /// <summary>
        /// Binds the name to a new operator in systemdict.
        /// </summary>
        public void RegisterSystemOp(string name, OperandDelegate op)
        {
            systemdict.Put(new TName(name, true), new TOperand(name, op));
        }

        /// <summary>
        /// Builds a read-only array of 256 glyph names. The table lists "code name" pairs
        /// from code 32 up, and every code it leaves out is /.notdef.
        /// </summary>
        private TArray CreateEncoding(string table)
        {
            TArray enc = new TArray(globalmemory, 256, true);
            for (int i = 0; i < 256; i++)
            {
                enc.Put(i, new TName(".notdef", true));
            }
            string[] items = table.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i + 1 < items.Length; i += 2)
            {
                enc.Put(int.Parse(items[i]), new TName(items[i + 1], true));
            }
            enc.Access = AccessType.ReadOnly;
            return enc;
        }

        /// <summary>
        /// StandardEncoding, as the Type 1 font format and the PostScript language define it.
        /// </summary>
        private const string standardencoding =
            "32 space 33 exclam 34 quotedbl 35 numbersign 36 dollar 37 percent 38 ampersand 39 quoteright " +
            "40 parenleft 41 parenright 42 asterisk 43 plus 44 comma 45 hyphen 46 period 47 slash " +
            "48 zero 49 one 50 two 51 three 52 four 53 five 54 six 55 seven 56 eight 57 nine " +
            "58 colon 59 semicolon 60 less 61 equal 62 greater 63 question 64 at " +
            "65 A 66 B 67 C 68 D 69 E 70 F 71 G 72 H 73 I 74 J 75 K 76 L 77 M 78 N 79 O 80 P " +
            "81 Q 82 R 83 S 84 T 85 U 86 V 87 W 88 X 89 Y 90 Z " +
            "91 bracketleft 92 backslash 93 bracketright 94 asciicircum 95 underscore 96 quoteleft " +
            "97 a 98 b 99 c 100 d 101 e 102 f 103 g 104 h 105 i 106 j 107 k 108 l 109 m 110 n 111 o 112 p " +
            "113 q 114 r 115 s 116 t 117 u 118 v 119 w 120 x 121 y 122 z " +
            "123 braceleft 124 bar 125 braceright 126 asciitilde " +
            "161 exclamdown 162 cent 163 sterling 164 fraction 165 yen 166 florin 167 section 168 currency " +
            "169 quotesingle 170 quotedblleft 171 guillemotleft 172 guilsinglleft 173 guilsinglright 174 fi 175 fl " +
            "177 endash 178 dagger 179 daggerdbl 180 periodcentered 182 paragraph 183 bullet " +
            "184 quotesinglbase 185 quotedblbase 186 quotedblright 187 guillemotright 188 ellipsis 189 perthousand " +
            "191 questiondown 193 grave 194 acute 195 circumflex 196 tilde 197 macron 198 breve 199 dotaccent " +
            "200 dieresis 202 ring 203 cedilla 205 hungarumlaut 206 ogonek 207 caron 208 emdash " +
            "225 AE 227 ordfeminine 232 Lslash 233 Oslash 234 OE 235 ordmasculine " +
            "241 ae 245 dotlessi 248 lslash 249 oslash 250 oe 251 germandbls";
    }
}
