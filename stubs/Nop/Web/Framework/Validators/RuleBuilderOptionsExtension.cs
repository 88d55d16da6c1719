// Stand-in for nopCommerce 4.60 (Nop.Web.Framework): rule builder extensions taking an awaited message.
using FluentValidation;

namespace Nop.Web.Framework.Validators
{
    /// <summary>
    /// Rule builder options extensions
    /// </summary>
    public static class RuleBuilderOptionsExtension
    {
        /// <summary>
        /// Specifies a custom error message to use if validation fails
        /// </summary>
        /// <typeparam name="T">Type of object being validated</typeparam>
        /// <typeparam name="TProperty">Type of property being validated</typeparam>
        /// <param name="rule">The current rule</param>
        /// <param name="errorMessage">The task returning the error message to use</param>
        /// <returns>The rule builder options</returns>
        public static IRuleBuilderOptions<T, TProperty> WithMessageAwait<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, Task<string> errorMessage)
        {
            return rule.WithMessage(errorMessage.Result);
        }
    }
}
