/*
 * Decides whether a conditional attribute applies by comparing a named property of the validated
 * object to a fixed value.
 */
using System.ComponentModel.DataAnnotations;

namespace Solrezo.Tools.ArchitectStarter.ViewModels.Validation;

class IfValidator
{
  private readonly String dependentProperty;
  private readonly Object targetValue;

  internal IfValidator(String dependentProperty, Object targetValue)
  {
    this.dependentProperty = dependentProperty;
    this.targetValue = targetValue;
  }

  internal Boolean ShouldValidate(ValidationContext validationContext)
  {
    // Looks up the property by name on the runtime type of the object being validated.
    var property = validationContext.ObjectType.GetProperty(dependentProperty);
    var dependentValue = property.GetValue(validationContext.ObjectInstance);

    // The static Equals handles nulls and compares boxed values by value, so a target of true
    // matches a Boolean property that is true.
    return Equals(targetValue, dependentValue);
  }
}
