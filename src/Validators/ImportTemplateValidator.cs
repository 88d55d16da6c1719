/*
 * Validates the import template model: Name must be non-empty, so null, empty or whitespace-only
 * names fail with a localized required-field message.
 */
using FluentValidation;
using MelveVo.Plugin.Feed.ImportManager.Models;
using Nop.Services.Localization;
using Nop.Web.Framework.Validators;

namespace MelveVo.Plugin.Feed.ImportManager.Validators
{
    public class ImportTemplateValidator : BaseNopValidator<ImportTemplateModel>
    {
        public ImportTemplateValidator(ILocalizationService localizationService)
        {
            RuleFor(importTemplateModel => importTemplateModel.Name).NotEmpty().WithMessageAwait(localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.Name.Required"));
        }
    }
}
