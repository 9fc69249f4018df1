#region Using directives

using System;

#endregion

namespace PSN
{
    /// <summary>
    /// Implements the resource operators on ExecutionContext.DefineResource and FindResource. The
    /// standard categories come into being when first used; Encoding starts with the encodings of
    /// systemdict, and the Font category is FontDirectory (definefont, findfont).
    /// </summary>
    public static class OpResource
    {
        private static readonly string[] standardcategories = {
            "Font", "Encoding", "ProcSet", "Form", "Pattern", "Halftone", "ColorRendering",
            "ColorSpace", "Filter", "IdiomSet", "CIDFont", "CMap", "FontSet", "InkParams", "TrapParams",
            "ColorSpaceFamily", "Emulator", "IODevice", "ColorRenderingType", "FMapType", "FontType",
            "FormType", "HalftoneType", "ImageType", "PatternType", "FunctionType", "ShadingType",
            "CIDSystemInfo" };

        #region Helpers

        /// <summary>
        /// The dictionary of a category. A standard category is made on first use; any other name
        /// that was never defined as a category is undefined. The category Category is the table
        /// of all categories, the standard ones made, that ExecutionContext keeps.
        /// </summary>
        private static TDict Category(
            ExecutionContext ps, TName category)
        {
            TName cat = new TName("Category", true);
            if (category.NameString == "Category")
            {
                foreach (string c in standardcategories)
                    Category(ps, new TName(c, true));
                return ps.Categories;
            }
            try
            {
                return TDict.Cast(ps.FindResource(cat, category));
            }
            catch (Stop)
            {
                if (Array.IndexOf(standardcategories, category.NameString) < 0)
                    throw new Stop(PostScriptError.undefined, "resource category " + category.NameString + " is not defined");
            }
            TDict d = IsFont(category) ? ps.FontDirectory : new TDict(ps.LocalMemory, 10);
            if (category.NameString == "Encoding")
            {
                foreach (string enc in new string[] { "StandardEncoding", "ISOLatin1Encoding" })
                {
                    TAny a = ps.Interpreter.SystemDict.TryGet(new TName(enc, true));
                    if (a != null)
                        d.Put(new TName(enc, true), a);
                }
            }
            ps.DefineResource(cat, d, category);
            return d;
        }

        private static TName CategoryName(
            ExecutionContext ps)
        {
            TName n = ps.PeekOp(-1) as TName;
            if (n == null)
                throw new Stop(PostScriptError.typecheck, "resource category name expected");
            return n;
        }

        private static bool IsFont(TName category)
        {
            return category.NameString == "Font";
        }

        #endregion

        #region Resource operators

        /// <summary>
        /// Operand "defineresource" : key instance category defineresource instance
        /// </summary>
        public static void defineresource(
            ExecutionContext ps)
        {
            TAny key = ps.PeekOp(-3);
            TAny instance = ps.PeekOp(-2);
            TName category = CategoryName(ps);
            ps.PopOp(1);
            if (IsFont(category))
            {
                OpFont.definefont(ps);
                return;
            }
            Category(ps, category);
            ps.PopOp(2);
            ps.PushOp(ps.DefineResource(category, instance, key));
        }

        /// <summary>
        /// Operand "findresource" : key category findresource instance. A font that the program
        /// did not define is found as findfont finds it.
        /// </summary>
        public static void findresource(
            ExecutionContext ps)
        {
            TAny key = ps.PeekOp(-2);
            TName category = CategoryName(ps);
            if (IsFont(category))
            {
                ps.PopOp(1);
                OpFont.findfont(ps);
                return;
            }
            Category(ps, category);
            TAny instance = ps.FindResource(category, key);
            ps.PopOp(2);
            ps.PushOp(instance);
        }

        /// <summary>
        /// Operand "resourcestatus" : key category resourcestatus status size true, or false.
        /// status is 0 for an instance in global VM and 1 in local VM; size is 0 as the instance
        /// is already loaded.
        /// </summary>
        public static void resourcestatus(
            ExecutionContext ps)
        {
            TAny key = ps.PeekOp(-2);
            TName category = CategoryName(ps);
            TDict d = IsFont(category) ? ps.FontDirectory : Category(ps, category);
            ps.PopOp(2);
            TAny instance = d.TryGet(key);
            if (instance == null)
            {
                ps.PushOp(new TBool(false));
                return;
            }
            TComposite c = instance as TComposite;
            ps.PushOp(new TInt(c == null || c.Memory.Global ? 0 : 1));
            ps.PushOp(new TInt(0));
            ps.PushOp(new TBool(true));
        }

        /// <summary>
        /// Operand "undefineresource" : key category undefineresource -
        /// </summary>
        public static void undefineresource(
            ExecutionContext ps)
        {
            TAny key = ps.PeekOp(-2);
            TName category = CategoryName(ps);
            TDict d = IsFont(category) ? ps.FontDirectory : Category(ps, category);
            ps.PopOp(2);
            if (!d.IsWriteable())
                throw new Stop(PostScriptError.invalidaccess, "undefineresource => category is read only");
            d.Hashtable.Remove(key);
        }

        /// <summary>
        /// Operand "findencoding" : key findencoding array (/Encoding findresource)
        /// </summary>
        public static void findencoding(
            ExecutionContext ps)
        {
            ps.PushOp(new TName("Encoding", true));
            findresource(ps);
        }

        #endregion

        #region Register

        internal static void Register(Interpreter i)
        {
            i.RegisterSystemOp("defineresource",   new OperandDelegate(defineresource));
            i.RegisterSystemOp("findresource",     new OperandDelegate(findresource));
            i.RegisterSystemOp("resourcestatus",   new OperandDelegate(resourcestatus));
            i.RegisterSystemOp("undefineresource", new OperandDelegate(undefineresource));
            i.RegisterSystemOp("findencoding",     new OperandDelegate(findencoding));
        }

        #endregion
    }
}
