// Stand-in for the maker's framework (GALREVAN.Framework.Common.Configs.DBSettings), which can't be had here.
namespace GALREVAN.Framework.Common.Configs
{
    public class DBSettings
    {
        public string? ConnectionString { get; set; }
        public string? DbType { get; set; }
    }
}
