// Stand-in for nopCommerce 4.60 (Nop.Web.Framework): base FluentValidation validator.
using FluentValidation;

namespace Nop.Web.Framework.Validators
{
    /// <summary>
    /// Base class for validators
    /// </summary>
    /// <typeparam name="TModel">Type of model being validated</typeparam>
    public abstract partial class BaseNopValidator<TModel> : AbstractValidator<TModel> where TModel : class
    {
    }
}
