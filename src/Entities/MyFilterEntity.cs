using System;

namespace GALREVAN.PersonalizationService.Entities
{
    /// <summary>
    /// A saved search filter of the user who created it, for one filter object (the list it belongs to).
    /// </summary>
    public class MyFilterEntity
    {
        public Guid Id { get; set; }
        public Guid ApplicationId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public string FilterObject { get; set; } = string.Empty;
        public string? FilterJson { get; set; }
        public bool IsDefault { get; set; }
        public DateTime CreatedOnDate { get; set; }
        public DateTime LastModifiedOnDate { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid LastModifiedByUserId { get; set; }
    }
}
