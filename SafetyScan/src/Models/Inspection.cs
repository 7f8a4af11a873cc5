/*
 * Carries one checklist item of an asset's inspection: the question, its limits and choice lists,
 * and the inspector's answer, flags, notes and photos. IRestService.GetInspection returns a list
 * of these, and SaveInspection takes such a list back with a complete flag.
 */
using System.Collections.Generic;
using SafetyScan.Models.Enums;

namespace SafetyScan.Models
{
    /// <summary>
    /// One checklist item of an inspection with its answer.
    /// </summary>
    public class Inspection
    {
        /// <summary>
        /// Starts as an empty list, so Photos is non-null even before any assignment.
        /// </summary>
        List<Photo> _Photos = new List<Photo>();

        public int AssetId { get; set; }
        public int InspectionId { get; set; }
        public string InspectionItemId { get; set; }
        public int CheckListItemId { get; set; }
        public int ChecklistItemDetailId { get; set; }
        public string ChecklistName { get; set; }
        /// <summary>
        /// This is the enum, but InspectionAnswer carries QuestionTypeId as a string, so building
        /// an answer row means converting it.
        /// </summary>
        public QuestionType QuestionTypeId { get; set; }
        public string ItemName { get; set; }
        public string Question { get; set; }
        public string QuestionInfo { get; set; }
        public string Reference { get; set; }
        public string Standard { get; set; }
        public string Warning { get; set; }
        public string AutoComFlag { get; set; }
        public string MCItems { get; set; }
        public string MCItemsFail { get; set; }
        public string MCItemsWarn { get; set; }
        /// <summary>
        /// The limits and the answer are strings, not numbers; nothing here parses or compares
        /// them.
        /// </summary>
        public string ItemMinValue { get; set; }
        public string ItemMaxValue { get; set; }
        public string ItemUnitOfMeasure { get; set; }
        public string ItemOptionValue { get; set; }
        public string ItemValue { get; set; }
        public string FailedFlag { get; set; }
        public string MonitorFlag { get; set; }
        public string CorrectedImmediately { get; set; }
        public string Notes { get; set; }

        /// <summary>
        /// Never null: a null assignment gives an empty list.
        /// </summary>
        public List<Photo> Photos
        {
            get => _Photos;
            // A non-null list is stored as given, so later changes to the caller's list show here.
            set => _Photos = value ?? new List<Photo>();
        }
    }
}
