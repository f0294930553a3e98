/*
 * Models one analog output read from the board file. fromBrdFile parses a comma-separated entry,
 * looks up the hardware and function parameters by name in the shared Parameters collection, and
 * subscribes to their onModified events. Those handlers compare the parameters' edit and device
 * values with the hardware and software function lists to pick the current functions and to set
 * units on the curves. The value, copy and saved/different operations all visit the hardware
 * parameter, the function parameter and the current software function's three optional parameters,
 * and they include the curves only when both sides support them. After close(), most members log
 * an error and return an empty or neutral value.
 */
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;
using System;

namespace BoardPrg4.Biz
{
	/// <summary>
	/// Built through fromBrdFile. The constructor alone leaves the parameters and menus null, and
	/// most members dereference the function parameter and the menus without checking for null.
	/// </summary>
	public class AO : Ilocalized, IValue, IEditableItem, IIOItem, IResource
	{
        //
        // Attributes
        //
		private bool locClosing;
		/// <summary>
		/// Holds the board-file key, such as AO_DANOUT_0_FUN. It is also the message key for the
		/// localized description and the prefix of the resource description.
		/// </summary>
		private string locCodeName;
		private string locAlias;
		private string locLocalizedDescription;
		private string locResourceDescription;
		private string locResourceShortDescription;
		/// <summary>
		/// Taken from the third underscore-separated part of an AO_DANOUT_ key. It stays 0 for
		/// AO_CONTROLLER_ keys.
		/// </summary>
		private int locDanoutIndex;
		/// <summary>
		/// Taken from the first comma-separated field of the entry value.
		/// </summary>
		private int locInternalIndex;
		/// <summary>
		/// Taken from the third field. It becomes the converted unit of the curves whenever no
		/// hardware function matches.
		/// </summary>
		private string locDefaultHwMeasurementUnit;
		/// <summary>
		/// Taken from the fourth field. The curves take part in value, copy and comparison
		/// operations only when this flag and the current software function's supportsCurve are
		/// both true.
		/// </summary>
		private bool locSupportsCurve;
		/// <summary>
		/// Optional. It stays null when the entry's second field is empty, so every use of it
		/// checks for null first.
		/// </summary>
		private GenericNumericParameter locHardwareParam;
		/// <summary>
		/// Mandatory. fromBrdFile returns null when it cannot be resolved, which is why most
		/// methods use it without a null check.
		/// </summary>
		private GenericNumericParameter locFunctionParam;
		private Curves locCurves;
		private AO_HardwareFunctions locHardwareFunctions;
		private AO_SoftwareFunctions locSoftwareFunctions;
		/// <summary>
		/// The hardware function whose localizedDescription equals the hardware parameter's edit
		/// value. It is null when nothing matches.
		/// </summary>
		private AO_HardwareFunction locCurHardwareFunction;
		/// <summary>
		/// The software function whose localizedDescription equals the function parameter's edit
		/// value. Its reverse and scaling parameters join every bulk operation.
		/// </summary>
		private AO_SoftwareFunction locCurSoftwareFunction;
		private Res_Menu locResMenu;
		private IO_Menu locMenu;
		private bool locEnabled;
        /// <summary>
        /// The error that every member logs when it is used after close().
        /// </summary>
        private const string ERR_OBJECT_CLOSED = "'AO' object already closed";

        //
        // Initializer
        //
        public AO()
		{
			// Starts with empty strings rather than null so that the getters return "" before
			// fromBrdFile fills them in.
			locClosing						= false;
			locCodeName						= "";
			locAlias						= "";
			locLocalizedDescription			= "";
			locResourceDescription			= "";
			locResourceShortDescription		= "";
			locDanoutIndex					= 0;
			locInternalIndex				= 0;
			locDefaultHwMeasurementUnit		= "";
			locSupportsCurve				= false;
			locHardwareParam				= null;
			locFunctionParam				= null;
			// Created here so that the parameter handlers can set units on the curves as soon as
			// fromBrdFile wires them up.
			locCurves						= new Curves(CurveResourceType.AO);
			locHardwareFunctions			= null;
			locSoftwareFunctions			= null;
			locCurHardwareFunction			= null;
			locCurSoftwareFunction			= null;
			locResMenu						= null;
			locMenu							= null;
			locEnabled						= true;
		}

        //
        // Public methods
        //
        public void close()
		{
			// A second close only logs the error. It does not release anything twice.
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			// The flag is set first, so any handler or getter reached during the rest of the
			// teardown takes its closed branch.
			locClosing						= true;							
			locCodeName						= null;
			locAlias						= null;
			locLocalizedDescription			= null;
			locResourceDescription			= null;
			locResourceShortDescription		= null;
			locDefaultHwMeasurementUnit		= null;
			locResMenu.close();		locResMenu		= null;
			locMenu.close();		locMenu			= null;

			if (locHardwareParam != null)
			{
				// Detaches from the shared parameter so that later changes to it no longer call
				// into this closed object.
				locHardwareParam.onModified		-= hwParameterModified;
			}
			locHardwareParam					= null;

			// The function parameter is always subscribed once fromBrdFile succeeds, so it is
			// detached without a null check.
			locFunctionParam.onModified			-= funParameterModified;
			locFunctionParam					= null;

			locCurves.close();		locCurves		= null;
			locHardwareFunctions				= null;
			locSoftwareFunctions				= null;
			locCurHardwareFunction				= null;
			locCurSoftwareFunction				= null;
		}

        //
        // Public properties
        //
        public String codeName
		{
			// Like the other getters, it returns a neutral value ("" here) after close instead of
			// the field, which close has set to null.
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}

				return locCodeName;
			}			
		}

        public String alias
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}

				return locAlias;
			}
		}

        public String localizedDescription
		{
			get
			{
				if (locClosing) 
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}
				
				return locLocalizedDescription;
			}
		}

        /// <summary>
        /// Is 0 for controller outputs as well as after close.
        /// </summary>
        public int danoutIndex
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}

				return locDanoutIndex;
			}
		}

        public int internalIndex
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}

				return locInternalIndex;
			}
		}

        public String defaultHwMeasurementUnit
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}

				return locDefaultHwMeasurementUnit;
			}
		}

        public bool supportsCurve
		{
			get
			{
				if (locClosing) 
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return false;
				}
				
				return locSupportsCurve;
			}
		}
		
		/// <summary>
		/// Returns null in two cases: after close, and when the entry named no hardware parameter.
		/// </summary>
		public GenericNumericParameter hardwareParam
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}

				return locHardwareParam;
			}
		}

        public GenericNumericParameter functionParam
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}

				return locFunctionParam;
			}
		}

        public Curves curves
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}

				return locCurves;
			}
		}

        /// <summary>
        /// The software function chosen by funParameterModified from the function parameter's edit
        /// value.
        /// </summary>
        public AO_SoftwareFunction curSoftwareFunction
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}

				return locCurSoftwareFunction;
			}
		}

        //
        // Public static methods
        //
        public static AO fromBrdFile(String key, BrdFileManager brdFileManager, AO_HardwareFunctions hardwareFunctions, AO_SoftwareFunctions softwareFunctions,
            Parameters parameters, ErrorUtil errorMessages, Languages languages)
		{
			// The value is parsed as: internal index, hardware parameter name, default hardware
			// unit, supports-curve flag, function parameter name, then optionally up to an alias
			// in field 8. Fields 5 to 7 are not read.
			if (brdFileManager == null)
			{
				Logger.LogError("brdFileManager is null");
				return null;
			}

			if (parameters == null)
			{
				Logger.LogError("parameters is null");
				return null;
			}

			if (key == null)
			{
				Logger.LogError("Key is null");
				return null;
			}

			// Looks the key up in the AO section of the board file. A missing entry returns null
			// without adding a message here.
			BrdFileEntry entry 		= brdFileManager.getEntry("AO", key, true, errorMessages, languages);			
			if (entry == null) { return null; }

			String value 			= entry.value;
			String errMsg 			= "";

			try
			{
				// Builds one message in advance and reuses it for every parse failure below. If
				// formatting throws, errMsg stays "" and parsing still goes on.
				errMsg 				= brdFileManager.formatError(languages, entry.row, "WrongKeyValue").Replace("%1", entry.key).Replace("%2", "AO").Replace("%3", value.notNull());
			}
			catch (Exception) {}

			if (value == null)
			{
				if (errorMessages != null) { errorMessages.Add(errMsg); }
				return null;
			}

			// Five fields are the minimum because fields 0 to 4 are read unconditionally through
			// index++.
			String[] elements   = value.Split(',');
			if (elements.Length < 5) 
			{
				if (errorMessages != null) { errorMessages.Add(errMsg); }
				return null;
			}

			AO res					= new AO();
			res.locCodeName			= key;
			res.locHardwareFunctions= hardwareFunctions;
			res.locSoftwareFunctions= softwareFunctions;

			// The key must start with AO_DANOUT_ or AO_CONTROLLER_. Any other prefix is rejected
			// with errMsg.
			if (key.StartsWith ("AO_DANOUT_"))
			{
				String[] elements2 	= key.Split('_');
				int danoutIndex 	= 0;
				// AO_DANOUT_2_FUN splits into AO, DANOUT, 2 and FUN, which is four parts, so
				// danoutIndex becomes 2. AO_DANOUT_2 has only three parts and is rejected.
				if (elements2.Length != 4)		// AO_DANOUT_0_FUN
				{
					if (errorMessages != null) { errorMessages.Add(errMsg); }
					return null;
				}
				if (!NumberUtil.TryParse(elements2[2], out danoutIndex))
				{
					if (errorMessages != null) { errorMessages.Add(errMsg); }
					return null;
				}
				res.locDanoutIndex = danoutIndex;
			}
			else if (!key.StartsWith ("AO_CONTROLLER_"))
			{
				if (errorMessages != null) { errorMessages.Add(errMsg); }
				return null;
			}
			
			int index				= 0;
			// index++ walks the fields in order, so each later read takes the next field.
			if (!NumberUtil.TryParse(elements[index++], out res.locInternalIndex))
			{
				if (errorMessages != null) { errorMessages.Add(errMsg); }
				return null;
			}

			String name				= elements[index++].Trim();
			if (!name.Equals(""))
			{
				// An empty name means there is no hardware parameter. A name that is not found
				// fails the whole entry.
				res.locHardwareParam= (GenericNumericParameter)parameters[name];
				if (res.locHardwareParam == null) 
				{
					if (errorMessages != null) { errorMessages.Add(errMsg); }
					return null;
				}
				// Subscribed right away, so the two failure paths below must unsubscribe.
				// Otherwise the shared parameter would keep calling a discarded object.
				res.locHardwareParam.onModified 	+= res.hwParameterModified;
			}

			res.locDefaultHwMeasurementUnit			= elements[index++].Trim();

			if (!NumberUtil.TryParse(elements[index++], out res.locSupportsCurve))
			{
				if (res.locHardwareParam != null) { res.locHardwareParam.onModified -= res.hwParameterModified; }
				if (errorMessages != null) { errorMessages.Add(errMsg); }
				return null;
			}

			name									= elements[index++].Trim();
			if (!name.Equals(""))
			{
				res.locFunctionParam				= (GenericNumericParameter)parameters[name];
			}
			// Also fails when the name field is empty, because the function parameter is
			// mandatory.
			if (res.locFunctionParam == null) 
			{
				if (res.locHardwareParam != null) { res.locHardwareParam.onModified -= res.hwParameterModified; }
				if (errorMessages != null) { errorMessages.Add(errMsg); }
				return null;
			}
			// The alias is the ninth field. Shorter entries keep the "" set by the constructor.
			if (elements.Length >= 9) { res.locAlias = elements[8].Trim(); }

			// Subscribed only after every check has passed, so no failure path has to remove this
			// handler.
			res.locFunctionParam.onModified 	+= res.funParameterModified;

			((Ilocalized)res).onLanguageChange(brdFileManager, languages, errorMessages);		// Calls createResourceDescription()

			// Both menus are built from codeName, which was set from the key above.
			res.locMenu 							= new IO_Menu (res.codeName, brdFileManager, errorMessages, languages);			
			res.locResMenu 							= new Res_Menu (res.codeName, brdFileManager, errorMessages, languages);

			// The handlers are run once by hand so that the current functions and the curve units
			// match the initial parameter values before any change event arrives.
			res.hwParameterModified(res.locHardwareParam, null);
			res.funParameterModified(res.locFunctionParam, null);

			return res;
		}

        public IO_Menu updateMenu(CustomCharSets charSets, bool connected)
		{
			// Rebuilds the menu after reinit in a fixed order: function, hardware, reverse,
			// scaling 1 and scaling 2. Only parameters visible for the given connection state are
			// added.
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return null;
			}

			// Selection parameters menu
			locMenu.reinit();
			// Links the menu back to this output so its consumer can reach the item.
			locMenu.underlyingItem					= this;
			if (((IEditableItem)locFunctionParam).isVisible(connected)) 					{ locMenu.parameters.Add(locFunctionParam); 					}
			if (locHardwareParam != null && ((IEditableItem)locHardwareParam).isVisible(connected))	{ locMenu.parameters.Add(locHardwareParam);	}
			if (locCurSoftwareFunction != null)
			{
				if (locCurSoftwareFunction.reverseParam		!= null && ((IEditableItem)locCurSoftwareFunction.reverseParam).isVisible(connected))		{ locMenu.parameters.Add(locCurSoftwareFunction.reverseParam); 		}
				if (locCurSoftwareFunction.directScaling1Param != null && ((IEditableItem)locCurSoftwareFunction.directScaling1Param).isVisible(connected))	{ locMenu.parameters.Add(locCurSoftwareFunction.directScaling1Param); }
				if (locCurSoftwareFunction.directScaling2Param != null && ((IEditableItem)locCurSoftwareFunction.directScaling2Param).isVisible(connected))	{ locMenu.parameters.Add(locCurSoftwareFunction.directScaling2Param); }
			}

			// Curves
			if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve && ((IEditableItem)locCurves).isVisible(connected) )
			{
				// Curves are attached only when the output, the current software function and the
				// curves' own visibility all allow it.
				locMenu.curves							= locCurves;
			}

			// Description
			createResourceDescription();
			// The description is rebuilt first because the function parameter's edit value, which
			// forms its tail, may have changed.
			locMenu.localizedDescription			= ((IResource)this).description();

			return locMenu;
		}

        public Res_Menu updateResourceMenu()
		{
			// Has no closed guard. It reuses the stored description without recomputing it.
			locResMenu.underlyingItem 				= this;
			locResMenu.localizedDescription	 		= ((IResource)this).description();

			return locResMenu;
		}

        //
        // Private methods
        //
        private void hwParameterModified(object sender, ParameterModifiedEventArgs e)
		{
			// The device pass updates only the on-device curve. The edit pass updates the edit and
			// saved curves, and its match becomes the current hardware function. The sender and
			// event arguments are not used.
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			updateCurveConvertedUnit(true);
			locCurHardwareFunction					= updateCurveConvertedUnit(false);
		}

        /// <summary>
        /// Picks the first hardware function whose localizedDescription equals the parameter value
        /// under String.Compare, which is case-sensitive. With no hardware parameter, an empty
        /// value or no match, the default hardware unit is used instead.
        /// </summary>
        public AO_HardwareFunction updateCurveConvertedUnit(bool onDevice)
		{
			AO_HardwareFunction cf 					= null;
			String val;
			if (locHardwareParam != null)
			{ 
				val 								= locHardwareParam.editValue;
				if (onDevice) { val					= locHardwareParam.deviceValue; }
				if (val != null && !val.Equals("") && locHardwareFunctions != null)
				{
					foreach (AO_HardwareFunction ci in locHardwareFunctions)
					{
						if (String.Compare(ci.localizedDescription, val) == 0)
						{
							cf 							= ci;
							break;
						}
					}
				}
			}

			String measurementUnit					= locDefaultHwMeasurementUnit;
			if (cf != null) { measurementUnit 		= cf.measurementUnit.notNull().Trim(); }

			// onDevice selects which curves receive the unit: only onDevice, or both onEdit and
			// saved.
			if (onDevice) { setConvertedUnit(curves.onDevice, measurementUnit); }
			else
			{
				setConvertedUnit(curves.onEdit, measurementUnit);
				setConvertedUnit(curves.saved, measurementUnit);
			}

			return cf;
		}

        /// <summary>
        /// A null unit is logged and replaced with "" so that the curve never holds a null unit.
        /// </summary>
        private void setConvertedUnit(Curve curve, String unit)
		{
			if (curve == null) 
			{
				Logger.LogError("curve is null");
				return;
			}

			if (unit == null) 
			{
				Logger.LogError("unit is null");
				unit 								= "";
			}

			curve.baseConvertedUnit  				= unit;
			// The decimal count is fixed at 3 no matter which unit is set.
			curve.convertedDecimals 				= 3;		// Always 3
		}

        /// <summary>
        /// Same two-pass order as hwParameterModified. The edit pass decides
        /// locCurSoftwareFunction, which controls which extra parameters the bulk operations touch.
        /// </summary>
        private void funParameterModified(object sender, ParameterModifiedEventArgs e)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			updateCurveOriginalUnit(true);
			locCurSoftwareFunction					= updateCurveOriginalUnit(false);
		}

        /// <summary>
        /// Unlike the hardware side, the unit falls back to "" when no software function matches.
        /// The function parameter is dereferenced directly, which relies on fromBrdFile having
        /// required it.
        /// </summary>
        public AO_SoftwareFunction updateCurveOriginalUnit(bool onDevice)
		{
			AO_SoftwareFunction cf 					= null;
			String val								= locFunctionParam.editValue;
			if (onDevice) { val						= locFunctionParam.deviceValue; }
			if (val != null && !val.Equals("") && locSoftwareFunctions != null)
			{
				foreach (AO_SoftwareFunction cfi in locSoftwareFunctions)
				{
					if (String.Compare(cfi.localizedDescription, val) == 0)
					{
						cf 							= cfi;
						break;
					}
				}
			}

			String measurementUnit					= "";
			if (cf != null) { measurementUnit		= cf.measurementUnit.notNull().Trim(); }
			if (onDevice) {		locCurves.onDevice.baseOriginalUnit	= measurementUnit; }
			else
			{ 
				locCurves.onEdit.baseOriginalUnit	= measurementUnit;
				locCurves.saved.baseOriginalUnit	= measurementUnit;
			}

			return cf;
		}

        //
        // ToString
        //
        public override String ToString()
		{
			// Gives the code name, or "" once closed.
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}

			return locCodeName;
		}

        //
        // Ilocalized
        //
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
		{
			// Reloads the localized description using the code name as message key. It then
			// rebuilds the resource description, which also pushes the cleaned description to both
			// parameters.
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			if (brdFileManager == null)
			{
				Logger.LogError("No brdFileManager");
				return;
			}

			if (languages == null)
			{
				Logger.LogError("No brdFileManager");
				return;
			}

			locLocalizedDescription			= brdFileManager.getMessage (languages, locCodeName, false, errorMessages);
			createResourceDescription();
		}

        //
        // IValue
        //
        void IValue.setToDefaultValue(DeviceConfiguration devConf)
		{
			// The hardware parameter is reset first, then the function parameter.
			// locCurSoftwareFunction is read only after that, so the sub-parameters reset are
			// those of whichever function is current at that point.
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			if (locHardwareParam != null) 
			{
				((IValue)locHardwareParam).setToDefaultValue(devConf);
			}

			((IValue)locFunctionParam).setToDefaultValue(devConf);

			if (locCurSoftwareFunction != null)
			{
				if (locCurSoftwareFunction.reverseParam != null) 		{ ((IValue)locCurSoftwareFunction.reverseParam).setToDefaultValue(devConf); 			}
				if (locCurSoftwareFunction.directScaling1Param != null) { ((IValue)locCurSoftwareFunction.directScaling1Param).setToDefaultValue(devConf); 	}
				if (locCurSoftwareFunction.directScaling2Param != null) { ((IValue)locCurSoftwareFunction.directScaling2Param).setToDefaultValue(devConf); 	}
			}

			if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve) 
			{ 
				((IValue)locCurves).setToDefaultValue(devConf);
			}
		}

        /// <summary>
        /// Same order and conditions as setToDefaultValue, applying minimum values.
        /// </summary>
        void IValue.setToMinimunValue(DeviceConfiguration devConf)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			if (locHardwareParam != null) 
			{
				((IValue)locHardwareParam).setToMinimunValue(devConf);
			}

			((IValue)locFunctionParam).setToMinimunValue(devConf);

			if (locCurSoftwareFunction != null)
			{
				if (locCurSoftwareFunction.reverseParam != null) 		{ ((IValue)locCurSoftwareFunction.reverseParam).setToMinimunValue(devConf); 			}
				if (locCurSoftwareFunction.directScaling1Param != null) { ((IValue)locCurSoftwareFunction.directScaling1Param).setToMinimunValue(devConf); 	}
				if (locCurSoftwareFunction.directScaling2Param != null) { ((IValue)locCurSoftwareFunction.directScaling2Param).setToMinimunValue(devConf); 	}
			}

			if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve) 
			{ 
				((IValue)locCurves).setToMinimunValue(devConf);
			}
		}

        /// <summary>
        /// Same order and conditions as setToDefaultValue, applying maximum values.
        /// </summary>
        void IValue.setToMaximumValue(DeviceConfiguration devConf)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			if (locHardwareParam != null) 
			{
				((IValue)locHardwareParam).setToMaximumValue(devConf);
			}

			((IValue)locFunctionParam).setToMaximumValue(devConf);

			if (locCurSoftwareFunction != null)
			{
				if (locCurSoftwareFunction.reverseParam != null) 		{ ((IValue)locCurSoftwareFunction.reverseParam).setToMaximumValue(devConf); 			}
				if (locCurSoftwareFunction.directScaling1Param != null) { ((IValue)locCurSoftwareFunction.directScaling1Param).setToMaximumValue(devConf); 	}
				if (locCurSoftwareFunction.directScaling2Param != null) { ((IValue)locCurSoftwareFunction.directScaling2Param).setToMaximumValue(devConf); 	}
			}

			if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve) 
			{
				((IValue)locCurves).setToMaximumValue(devConf);
			}
		}

        /// <summary>
        /// Same order and conditions as setToDefaultValue, applying random values.
        /// </summary>
        void IValue.setToRandomValue(DeviceConfiguration devConf)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			if (locHardwareParam != null) 
			{
				((IValue)locHardwareParam).setToRandomValue(devConf);
			}

			((IValue)locFunctionParam).setToRandomValue(devConf);

			if (locCurSoftwareFunction != null)
			{
				if (locCurSoftwareFunction.reverseParam != null) 		{ ((IValue)locCurSoftwareFunction.reverseParam).setToRandomValue(devConf); 			}
				if (locCurSoftwareFunction.directScaling1Param != null) { ((IValue)locCurSoftwareFunction.directScaling1Param).setToRandomValue(devConf); 	}
				if (locCurSoftwareFunction.directScaling2Param != null) { ((IValue)locCurSoftwareFunction.directScaling2Param).setToRandomValue(devConf); 	}
			}

			if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve) 
			{
				((IValue)locCurves).setToRandomValue(devConf);
			}
		}

        /// <summary>
        /// Returns false at the first part that is not at its default. The curves count only when
        /// both sides support them.
        /// </summary>
        bool IValue.isDefault(DeviceConfiguration devConf)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}

			if (locHardwareParam != null && !((IValue)locHardwareParam).isDefault(devConf)) { return false; }
			if (locFunctionParam != null && !((IValue)locFunctionParam).isDefault(devConf)) { return false; }

			if (locCurSoftwareFunction != null)
			{
				if (locCurSoftwareFunction.reverseParam != null 		&& !((IValue)locCurSoftwareFunction.reverseParam).isDefault(devConf)) 		{ return false; }
				if (locCurSoftwareFunction.directScaling1Param != null 	&& !((IValue)locCurSoftwareFunction.directScaling1Param).isDefault(devConf)) 	{ return false; }
				if (locCurSoftwareFunction.directScaling2Param != null 	&& !((IValue)locCurSoftwareFunction.directScaling2Param).isDefault(devConf)) 	{ return false; }
			}

			if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve &&
				!((IValue)locCurves).isDefault(devConf))
			{
				return false;
			}

			return true;
		}

        //
        // IIOItem
        //
        bool IIOItem.isFunAtDisabledValue()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}

			// True when the current software function is the first entry of the list.
			// setEnabled(false) sets the function parameter to the description of that entry.
			return (locCurSoftwareFunction != null && locSoftwareFunctions != null && locSoftwareFunctions.Count > 0 && locCurSoftwareFunction == locSoftwareFunctions[0]);
		}

        bool IIOItem.isDifferent()
		{
			return ((IEditableItem)this).isDifferent();
		}

        ProtectionLevel IIOItem.getProtectionLevel()
		{
			// The function parameter's protection level stands for the whole output.
			return locFunctionParam.protectionLevel;
		}

        /// <summary>
        /// Routes through the IValue implementation so that both interfaces share one reset path.
        /// </summary>
        void IIOItem.setToDefaultValue(DeviceConfiguration devConf)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			((IValue)this).setToDefaultValue(devConf);
		}

        /// <summary>
        /// Routes through the IEditableItem implementation.
        /// </summary>
        void IIOItem.copyDeviceToEdit(DeviceConfiguration devConf)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			((IEditableItem)this).copyDeviceToEdit(devConf);
		}

        //
        // IEditableItem
        //
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf)
		{
			// Copies the edit values to saved for the same set of parts and under the same
			// conditions as the IValue methods.
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			if (locHardwareParam != null) 
			{ 
				((IEditableItem)locHardwareParam).copyEditToSaved(devConf);
			}

			((IEditableItem)locFunctionParam).copyEditToSaved(devConf);

			if (locCurSoftwareFunction != null)
			{
				if (locCurSoftwareFunction.reverseParam != null) 		{ ((IEditableItem)locCurSoftwareFunction.reverseParam).copyEditToSaved(devConf);		 		}
				if (locCurSoftwareFunction.directScaling1Param != null) { ((IEditableItem)locCurSoftwareFunction.directScaling1Param).copyEditToSaved(devConf); 	}
				if (locCurSoftwareFunction.directScaling2Param != null) { ((IEditableItem)locCurSoftwareFunction.directScaling2Param).copyEditToSaved(devConf);	 	}
			}

			if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve)
			{			
				((IEditableItem)locCurves).copyEditToSaved (devConf);
			}
		}

        /// <summary>
        /// Copies the device values into the edit values. Because the function parameter is copied
        /// before locCurSoftwareFunction is read, the sub-parameters copied belong to the function
        /// current at that point.
        /// </summary>
        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			if (locHardwareParam != null) 
			{ 
				((IEditableItem)locHardwareParam).copyDeviceToEdit(devConf);
			}

			((IEditableItem)locFunctionParam).copyDeviceToEdit(devConf);

			if (locCurSoftwareFunction != null)
			{
				if (locCurSoftwareFunction.reverseParam != null) 		{ ((IEditableItem)locCurSoftwareFunction.reverseParam).copyDeviceToEdit(devConf); 			}
				if (locCurSoftwareFunction.directScaling1Param != null) { ((IEditableItem)locCurSoftwareFunction.directScaling1Param).copyDeviceToEdit(devConf); 	}
				if (locCurSoftwareFunction.directScaling2Param != null) { ((IEditableItem)locCurSoftwareFunction.directScaling2Param).copyDeviceToEdit(devConf);	}
			}

			if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve)
			{			
				((IEditableItem)locCurves).copyDeviceToEdit (devConf);
			}
		}

        /// <summary>
        /// Returns true once closed, while isDifferent returns false, so a closed object reports
        /// nothing left to save.
        /// </summary>
        bool IEditableItem.isSaved()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return true;
			}

			if (locHardwareParam != null && !((IEditableItem)locHardwareParam).isSaved()) { return false; }
			if (locFunctionParam != null && !((IEditableItem)locFunctionParam).isSaved()) { return false; }

			if (locCurSoftwareFunction != null)
			{
				if (locCurSoftwareFunction.reverseParam != null 		&& !((IEditableItem)locCurSoftwareFunction.reverseParam).isSaved()) 			{ return false; }
				if (locCurSoftwareFunction.directScaling1Param != null 	&& !((IEditableItem)locCurSoftwareFunction.directScaling1Param).isSaved()) 	{ return false; }
				if (locCurSoftwareFunction.directScaling2Param != null 	&& !((IEditableItem)locCurSoftwareFunction.directScaling2Param).isSaved()) 	{ return false; }
			}

			if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve && !((IEditableItem)locCurves).isSaved()) 
			{ 
				return false; 
			}

			return true;
		}

        /// <summary>
        /// Returns true at the first part reported as different. The curves are checked only when
        /// both sides support curves.
        /// </summary>
        bool IEditableItem.isDifferent()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}

			if (locHardwareParam != null && ((IEditableItem)locHardwareParam).isDifferent()) { return true; }
			if (locFunctionParam != null && ((IEditableItem)locFunctionParam).isDifferent()) { return true; }

			if (locCurSoftwareFunction != null)
			{
				if (locCurSoftwareFunction.reverseParam != null 		&& ((IEditableItem)locCurSoftwareFunction.reverseParam).isDifferent()) 		{ return true; }
				if (locCurSoftwareFunction.directScaling1Param != null 	&& ((IEditableItem)locCurSoftwareFunction.directScaling1Param).isDifferent()){ return true; }
				if (locCurSoftwareFunction.directScaling2Param != null 	&& ((IEditableItem)locCurSoftwareFunction.directScaling2Param).isDifferent()){ return true; }
			}

			if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve && ((IEditableItem)locCurves).isDifferent()) { return true; }

			return false;
		}

        /// <summary>
        /// setDefault is not used for the output's own state. The function parameter always
        /// receives false for it.
        /// </summary>
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			locEnabled							= value;
			if (!locEnabled && locSoftwareFunctions != null && locSoftwareFunctions.Count > 0) // Disabled -> We set it to first disabled value
			{
				// For example, if the first software function's description is "0-Off", disabling
				// sets the function parameter's edit value to "0-Off", which makes
				// isFunAtDisabledValue report true once that function is matched.
				locFunctionParam.setEditValue(locSoftwareFunctions[0].localizedDescription, null);
			}
			((IEditableItem)functionParam).setEnabled(value, false, devConf);
		}

        bool IEditableItem.isEnabled()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}

			return locEnabled;
		}

        /// <summary>
        /// An enabled output is always visible. A disabled one is shown only while connected, and
        /// only if some part reports a difference.
        /// </summary>
        bool IEditableItem.isVisible(bool connected)
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}

			if (locEnabled) { return true; }
			if (!connected) { return false; }
			return ((IEditableItem)this).isDifferent();
		}

        /// <summary>
        /// Example: code name AO_DANOUT_0_FUN (15 characters) plus " Output" gives 22 characters,
        /// under the 27 limit. The result is padded to 28 and then gets the function text after the
        /// first "-", so "1-Voltage" adds "Voltage". Cutting to 27 and padding to 28 keeps at least
        /// one space before the function text.
        /// </summary>
        private void createResourceDescription()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			String locLocalizedDescriptionClean			= locLocalizedDescription.Trim();
			String desciption							= locLocalizedDescriptionClean;
			if (desciption.Equals("")) 	{ desciption 	= locCodeName; }
			else						{ desciption	= locCodeName + " " + desciption; }

			if (desciption.Length > 27)					{ desciption 	= desciption.Substring(0, 27); }

			if (locFunctionParam != null)
			{
				String funVal 							= locFunctionParam.editValue;
				// Only the text after the first "-" is kept. A value with no "-" is appended
				// whole.
				int index								= funVal.IndexOf("-");
				if (index >= 0) 						{ funVal 		= funVal.Substring(index + 1); }

				desciption								= desciption.PadRight(28);
				desciption								+= funVal;
			}

			locResourceDescription						= desciption;
			// The short and long descriptions are set to the same text.
			locResourceShortDescription					= desciption;

			// The parameters get only the trimmed localized description, without the code name or
			// function text.
			if (locHardwareParam != null)		{ locHardwareParam.setExtension(locLocalizedDescriptionClean);		}
			if (locFunctionParam != null)		{ locFunctionParam.setExtension(locLocalizedDescriptionClean);		}
		}

        string IResource.description()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}

			return locResourceDescription;
		}

        string IResource.shortDescription()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}

			return locResourceShortDescription;
		}

        bool IResource.isEnabled()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return false;
			}

			return locEnabled;
		}

        string IResource.codeName()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}

			return locCodeName;
		}

        int IResource.numericCode()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return 0;
			}

			// This output has no numeric code, so 0 is returned whether or not it is closed.
			return 0;
		}
	}
}
