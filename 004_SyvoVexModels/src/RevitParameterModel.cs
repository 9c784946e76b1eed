/*
 * Describes one parameter found in a model, tied to a project and a model by ids and stamped with
 * who created it and when. The DataAnnotations attributes mark required fields and maximum string
 * lengths for validation.
 */
using System;

namespace SyvoVex.Models
{
    public class RevitParameterModel
    {
        public int Id { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        public int ProjectId { get; set; }

        /// <summary>
        /// The "= null!" initializers only silence nullable warnings at construction; Required is
        /// what rejects a missing value during validation.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string ModelId { get; set; } = null!;

        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(255)]
        public string ModelName { get; set; } = null!;

        /// <summary>
        /// MasterModelId is the only optional string and may stay null.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string? MasterModelId { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string ParameterId { get; set; } = null!;

        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(100)]
        public string ParameterName { get; set; } = null!;

        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string ParameterType { get; set; } = null!;

        public int CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
