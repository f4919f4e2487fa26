namespace Mobile.Core.Helpers
{
    /// <summary>
    /// Font Awesome glyphs as constants, so they can be attribute arguments.
    /// </summary>
    public static class ConstantFontImages
    {
        public const string ArrowDownChar = "\uf063";
        public const string ArrowUpChar = "\uf062";
        public const string BugChar = "\uf188";
        public const string CommentsChar = "\uf086";
        public const string LightbulbChar = "\uf0eb";
    }
}
