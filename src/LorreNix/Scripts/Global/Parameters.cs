/*
 * Defines serializable parameter data that can be translated, plus a Unity component that binds a
 * slider parameter to a UI Slider and Text. A Parameter holds one field per supported type and a
 * unit suffix, which is looked up by the enum's position. Names and dropdown options are resolved
 * per language through TranslatedTermList. Dropdown and slider payloads round-trip through
 * Json.NET and return null on input that cannot be parsed. SliderBlock treats its SliderParameter
 * as the source of truth: each Update fires OnValueChanged if the value moved, pushes the range,
 * whole-number mode and value to the Slider, and, when controlled by ParametersManager, writes the
 * parameter back to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;
namespace LorreNix.Parameters
{    
    /// <summary>
    /// Holds one value slot per ParameterType. The accessors below read and write their own field
    /// without checking parameterType, so callers must pick the accessor that matches the type.
    /// </summary>
    [System.Serializable]
    public class Parameter
    {
        public string parameterID;
        public TranslatedTermList parameterName;
        public ParameterType parameterType;
        public int valueInt;
        public float valueFloat;
        public bool valueBool;
        public string valueString;
        public DropdownParameter valueDropdown;
        public SliderParameter valueSlider;
        /// <summary>
        /// Defaults to NONE, which maps to the single-space entry of GetSuffixes.
        /// </summary>
        public Suffixe parameterSuffixe = Suffixe.NONE;
        public enum ParameterType {INT, FLOAT, BOOL, STRING, DROPDOWN, SLIDER}
        public int GetInt(){return valueInt;}
        public void SetInt(int value){this.valueInt = value;}
        public float GetFloat() { return valueFloat; }
        public void SetFloat(float value) { this.valueFloat = value; }
        public bool GetBool() { return valueBool; }
        public void SetBool(bool value) { this.valueBool = value; }
        public string GetString() { return valueString; }
        public void SetString(string value) { this.valueString = value; }
        public DropdownParameter GetDropdown() { return valueDropdown; }
        public void SetDropdown(DropdownParameter value) { this.valueDropdown = value; }
        public SliderParameter GetSlider() { return valueSlider; }
        public void SetSlider(SliderParameter value) { this.valueSlider = value; }
        /// <summary>
        /// Builds a new array on each call. Entry order must stay aligned with the Suffixe enum,
        /// because suffixes are looked up by the enum's integer value; for example, PERCENTAGE is 5
        /// and gives "%".
        /// </summary>
        public static string[] GetSuffixes()
        {
            return new string[]
            {
                " ",
                "m",
                "cm",
                "°",
                "s",
                "%",
                "km∕h",
                "m∕s",
                "kg",
                "UA"
            };
        }
        /// <summary>
        /// Returns an empty string for enum values past the end of the table, such as an integer of
        /// 10 or more cast to Suffixe.
        /// </summary>
        public static string GetSuffixe(Suffixe suffixe)
        {
            if((int)suffixe < GetSuffixes().Length)
            {
                return GetSuffixes()[(int)suffixe];
            }
            return "";
        }

        public string GetSuffixe()
        {
            if((int)this.parameterSuffixe < GetSuffixes().Length)
            {
                return GetSuffixes()[(int)this.parameterSuffixe];
            }
            return "";
        }
        /// <summary>
        /// Member order matters, because each member's position is used as an index into
        /// GetSuffixes.
        /// </summary>
        public enum Suffixe { NONE, DISTANCE_M, DISTANCE_CM, AMGLE_DEG, TEMPS_S, PERCENTAGE, VITESSE_KM_H, VITESSE_M_S, POIDS_KG, UNITE_ARBITRAIRE}
    }
    [System.Serializable]
    public class DropdownParameter
    {
        public int value;
        public List<TranslatedTermList> dropdownElements = new List<TranslatedTermList>();
        /// <summary>
        /// Produces one entry per element, in list order. An element with no translation for the
        /// language yields an empty string instead of being dropped, so indexes stay aligned with
        /// dropdownElements.
        /// </summary>
        public string[] GetDropdownOptions(string language)
        {
            string[] res = new string[dropdownElements.Count];
            for(int i =0;i< res.Length; i++)
            {
                res[i] = dropdownElements[i].GetTranslation(language);
            }
            return res;
        }
        public string ToSerialiezedObject()
        {
            return JsonConvert.SerializeObject(this);
        }
        public static string ToSerialiezedObject(DropdownParameter dropdownParameter)
        {
            return JsonConvert.SerializeObject(dropdownParameter);
        }
        /// <summary>
        /// Any Json.NET failure is caught and reported as null, so callers must null-check the
        /// result.
        /// </summary>
        public static DropdownParameter FromSerialiezedObject(string str)
        {
            try
            {
                return JsonConvert.DeserializeObject<DropdownParameter>(str);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
    [System.Serializable]
    public class SliderParameter
    {
        /// <summary>
        /// When wholeNumbers is set, SliderBlock shows these to the UI slider divided by
        /// coefficient; the values stored here stay unscaled.
        /// </summary>
        public float minValue = 0, maxValue = 1, value;
        public bool wholeNumbers;
        /// <summary>
        /// Divisor applied to min, max and value when wholeNumbers is set. For example, coefficient
        /// 0.5 with a range of 0–10 gives slider positions 0–20.
        /// </summary>
        public float coefficient = 1;
        public string ToSerialiezedObject()
        {
            return JsonConvert.SerializeObject(this);
        }
        public static string ToSerialiezedObject(SliderParameter sliderParameter)
        {
            return JsonConvert.SerializeObject(sliderParameter);
        }
        /// <summary>
        /// Returns null on malformed JSON instead of throwing.
        /// </summary>
        public static SliderParameter FromSerialiezedObject(string str)
        {
            try
            {
                return JsonConvert.DeserializeObject<SliderParameter>(str);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
    [System.Serializable]
    public class TranslatedTermList
    {
        public List<TranslatedTerm> translatedTerms = new List<TranslatedTerm>();
        /// <summary>
        /// Returns the first term whose language matches exactly, case included; if none matches,
        /// it returns an empty string.
        /// </summary>
        public string GetTranslation(string language)
        {
            TranslatedTerm translatedTerm = translatedTerms.Find(x => x.language == language);
            if(translatedTerm != null)
            {
                return translatedTerm.translation;
            }
            return "";
        }
    }
    [System.Serializable]
    public class TranslatedTerm
    {
        public string language;
        public string translation;
    }
    /// <summary>
    /// ExecuteInEditMode makes Update run in the editor too, so the Slider's range and value follow
    /// sliderParameter while editing.
    /// </summary>
    [ExecuteInEditMode]
    public class SliderBlock : MonoBehaviour
    {
        /// <summary>
        /// When this is set and ParametersManager knows parameterName, Start loads the slider
        /// settings and suffix from the manager, and Update writes the parameter back every frame.
        /// </summary>
        [HideInInspector]public bool controlledByParameterManager;
        [HideInInspector]public string parameterName = "";
        public SliderParameter sliderParameter;
        public Parameter.Suffixe suffixe;
        public string CustomSuffixe;
        public Slider Slider_AttachedSlider;
        public Text Text_AttachedText;
        public string format;
        public UnityEventFloat OnValueChanged;
        /// <summary>
        /// Last value seen by Update. Comparing against it detects changes made directly to
        /// sliderParameter.value, so OnValueChanged fires once per change.
        /// </summary>
        private float last_sliderValue = -1000f;
        private float last_paramValue = -1000f;
        void Start()
        {
            if (controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                this.sliderParameter = ParametersManager.GetParameter(parameterName).GetSlider();
                this.suffixe = ParametersManager.GetParameter(parameterName).parameterSuffixe;
            }
            // Seeding with a value below the minimum makes the Update call below see a change for
            // any in-range value, so OnValueChanged fires once with the starting value.
            last_sliderValue = this.sliderParameter.minValue - 1;
            last_paramValue = this.sliderParameter.minValue - 1;
            Update();
            Text_AttachedText.text = GetText();
        }
        /// <summary>
        /// Sets the value without firing OnValueChanged. Aligning last_sliderValue stops the next
        /// Update from reporting it as a change.
        /// </summary>
        public void SendStartValue(float value)
        {
            this.sliderParameter.value = value;
            Slider_AttachedSlider.value = sliderParameter.wholeNumbers
                    ? value / sliderParameter.coefficient
                    : value;
            last_paramValue = this.sliderParameter.value;
            last_sliderValue = this.sliderParameter.value;
            Text_AttachedText.text = GetText();
        }

        /// <summary>
        /// True only inside SetValue. It suppresses OnValueChanged from any SetSliderValue call
        /// made while the slider is being assigned.
        /// </summary>
        private bool blockEventEmission;
        /// <summary>
        /// Steps run in this order: report a change, push wholeNumbers, range and value to the
        /// Slider, then sync to ParametersManager. Anything written directly to the Slider is
        /// overwritten next frame from sliderParameter.
        /// </summary>
        private void Update()
        {
            if (last_sliderValue != sliderParameter.value)
            {
                last_sliderValue = sliderParameter.value;
                OnValueChanged.Invoke(this.sliderParameter.value);
                Text_AttachedText.text = GetText();
            }
            Slider_AttachedSlider.wholeNumbers = sliderParameter.wholeNumbers;
            Slider_AttachedSlider.minValue = sliderParameter.wholeNumbers
                ? sliderParameter.minValue / sliderParameter.coefficient
                : sliderParameter.minValue;
            Slider_AttachedSlider.maxValue = sliderParameter.wholeNumbers
                ? sliderParameter.maxValue / sliderParameter.coefficient
                : sliderParameter.maxValue;
            Slider_AttachedSlider.value = sliderParameter.wholeNumbers
                ? sliderParameter.value / sliderParameter.coefficient
                : sliderParameter.value;
            if(controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                ParametersManager.SetParameter(parameterName, sliderParameter);
            }
        }
        /// <summary>
        /// Converts a slider position back to unscaled units. With wholeNumbers and coefficient
        /// 0.5, position 7 becomes 3.5; otherwise the position is used as is. Equal values are
        /// ignored, and updating last_sliderValue keeps Update from firing the event a second time.
        /// </summary>
        public void SetSliderValue(float value)
        {
            float realValue = value * (sliderParameter.wholeNumbers ? sliderParameter.coefficient : 1);
            if (this.sliderParameter.value != realValue)
            {
                last_sliderValue = realValue;
                this.sliderParameter.value = realValue;
                if(!blockEventEmission) OnValueChanged.Invoke(this.sliderParameter.value);
                Text_AttachedText.text = GetText();
            }
        }
        public string GetText()
        {
            // For example, value 1.5, format "0.0", DISTANCE_M and an empty CustomSuffixe give
            // "1.5 m". NONE adds its own space after the separator space.
            return GetValue().ToString(this.format) + " " + Parameter.GetSuffixe(this.suffixe) + CustomSuffixe;
        }
        public float GetValue()
        {
            return this.sliderParameter.value;
        }
        public float GetMinValue()
        {
            return this.sliderParameter.minValue;
        }
        public float GetMaxValue()
        {
            return this.sliderParameter.maxValue;
        }

        /// <summary>
        /// The percentage accessors treat the stored numbers as percents, so a minValue of 50
        /// returns 0.5. The percentage setters below multiply by 100 to reverse this.
        /// </summary>
        public float GetMinPercentageValue()
        {
            return this.sliderParameter.minValue / 100f;
        }

        public float GetMaxPercentageValue()
        {
            return this.sliderParameter.maxValue / 100f;
        }
        public float GetPercentage()
        {
            return this.sliderParameter.value / 100f;
        }

        /// <summary>
        /// Unlike SetSliderValue, this takes an unscaled value and always fires OnValueChanged
        /// exactly once, even when the value is unchanged.
        /// </summary>
        public void SetValue(float value)
        {
            Slider_AttachedSlider.minValue = sliderParameter.wholeNumbers ?
                sliderParameter.minValue / sliderParameter.coefficient :
                sliderParameter.minValue;
            Slider_AttachedSlider.maxValue = sliderParameter.wholeNumbers ?
                sliderParameter.maxValue / sliderParameter.coefficient :
                sliderParameter.maxValue;
            // Blocks events from any SetSliderValue call triggered by assigning
            // Slider_AttachedSlider.value below, so only the explicit Invoke after it reaches
            // listeners.
            blockEventEmission = true;
            this.sliderParameter.value = value;
            Slider_AttachedSlider.value = sliderParameter.wholeNumbers
                    ? value / sliderParameter.coefficient
                    : value;
            last_paramValue = sliderParameter.value;
            last_sliderValue = sliderParameter.value;
            blockEventEmission = false;
            OnValueChanged.Invoke(this.sliderParameter.value);
            Text_AttachedText.text = GetText();

        }

        /// <summary>
        /// The range setters only change sliderParameter; the Slider picks up the new bounds on the
        /// next Update.
        /// </summary>
        public void SetMinValue(float value)
        {
            this.sliderParameter.minValue = value;
        }
        public void SetMaxValue(float value)
        {
            this.sliderParameter.maxValue = value;
        }
        public void SetMinPercentageValue(float value)
        {
            this.sliderParameter.minValue = 100f * value;
        }

        public void SetMaxPercentageValue(float value)
        {
            this.sliderParameter.maxValue = 100f * value;
        }

        /// <summary>
        /// Fires no event and refreshes no text here. Update detects the change on the next frame
        /// and fires OnValueChanged then.
        /// </summary>
        public void SetPercentage(float value)
        {
            this.sliderParameter.value = 100f * value;
        }


        /// <summary>
        /// A concrete subclass lets Unity serialize the float event and show it in the Inspector.
        /// </summary>
        [System.Serializable]
        public class UnityEventFloat : UnityEngine.Events.UnityEvent<float>
        {

        }
    }
}
