using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GALREVAN.PersonalizationService.Entities
{
    /// <summary>
    /// A personal to-do task of one owner in one application.
    /// </summary>
    public class TodoTaskEntity
    {
        public Guid Id { get; set; }
        public Guid ApplicationId { get; set; }
        public Guid OwnerId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string? Description { get; set; }
        public DateTime? DueDate { get; set; }
        public bool IsPinned { get; set; }
        public bool IsDone { get; set; }
        public int Order { get; set; }
        public string? LabelsJson { get; set; }
        public string? RelatedObjsJson { get; set; }
        public string? ACLJson { get; set; }
        public DateTime CreatedOnDate { get; set; }
        public DateTime LastModifiedOnDate { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid LastModifiedByUserId { get; set; }

        /// <summary>
        /// The labels, stored as JSON in LabelsJson.
        /// </summary>
        [NotMapped]
        public List<string>? LabelsObjs
        {
            get => LabelsJson == null ? null : JsonSerializer.Deserialize<List<string>>(LabelsJson);
            set => LabelsJson = value == null ? null : JsonSerializer.Serialize(value);
        }

        /// <summary>
        /// The related objects, stored as JSON in RelatedObjsJson.
        /// </summary>
        [NotMapped]
        public JsonNode? RelatedObjs
        {
            get => RelatedObjsJson == null ? null : JsonNode.Parse(RelatedObjsJson);
            set => RelatedObjsJson = value?.ToJsonString();
        }

        /// <summary>
        /// The access control list, stored as JSON in ACLJson.
        /// </summary>
        [NotMapped]
        public JsonNode? ACLObject
        {
            get => ACLJson == null ? null : JsonNode.Parse(ACLJson);
            set => ACLJson = value?.ToJsonString();
        }
    }
}
