/*
 * Binds validation to an EditText and uses all of its editing events as the trigger. The first
 * constructor's success action sets the field's Error to null, so an error shown earlier goes away
 * once the input passes. The second constructor takes the success action from the caller.
 */
using System;
using Android.Widget;
using Mobile.Core.Common.Droid.Utility.Extensions;

namespace Mobile.Core.Common.Droid.Extensions
{
    public class ValidatorWrapperEditText : ValidatorWrapper<EditText> , IValidatorWrapper<EditText>
	{
		/// <summary>
		/// Only the success action is fixed here; failure handling comes from the caller.
		/// </summary>
		public ValidatorWrapperEditText(EditText editTextControl, Func<bool> validatorFunc, Action onFailure, bool fireEventOnInit = true, bool attachValidator = true) 
			: base(editTextControl, editTextControl.GetAllEditingEventObservable(), validatorFunc, () => { editTextControl.Error = null; }, onFailure, fireEventOnInit, attachValidator)
        {

        }

		public ValidatorWrapperEditText(EditText editTextControl, Func<bool> validatorFunc, Action onSuceess, Action onFailure, bool fireEventOnInit = true, bool attachValidator = true)
		   : base(editTextControl, editTextControl.GetAllEditingEventObservable(), validatorFunc, onSuceess, onFailure, fireEventOnInit, attachValidator)
		{

		}
	}
}
