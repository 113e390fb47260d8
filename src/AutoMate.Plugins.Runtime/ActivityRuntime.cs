/*
 * Base class for one plugin step. Execute resets the per-run state, checks the step's metadata and
 * elevation trait, builds a data binder and calls the subclass's ExecuteStep, logging the start
 * and the end. Many other members are thin wrappers over Runtime.Callback, the engine callback
 * reached through the owning ActionRuntime. They cover expressions, variables, arrays, datasets,
 * flow control, subtasks, logging, progress and encryption. Engine error codes are turned into
 * exceptions; many become AmSilentException, which Execute catches and keeps as the step result.
 * Info and Action must be assigned before Execute or any member that reaches Runtime.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AutoMate.Plugins.Types;
using R = AutoMate.Resources.Plugins.R;

using IAmlParam = Interop.AM10ActionPluginTemplate.IAmlParam;
using StepResult = Interop.AM10ActionPluginTemplate.StepResult;
using AutoMateLogMsgType_t = Interop.AM10ActionPluginTemplate.AutoMateLogMsgType_t;

namespace AutoMate.Plugins.Runtime
{
	[ComVisible(false)]
	public abstract class ActivityRuntime : IRuntimeContext, IContext
	{
		/// <summary>
		/// Compared against COMException.ErrorCode in Decrypt and IsEncrypted, so those two can
		/// throw a DecryptionException with a specific message.
		/// </summary>
		protected const uint PlainTextContainsBadExpression = 0x80041001;
		protected const int EventIdRuntimeError = 1001;
		
		/// <summary>
		/// Fired by RaiseTaskAborting after IsTaskAborting is already true, so handlers observe the
		/// flag set.
		/// </summary>
		public event AbortEventHandler TaskAborting;

		private ActivityInfo mActivityInfo;
		private ActionRuntime mActionRuntime;
		/// <summary>
		/// Result handed back for the step: reset to kNormalStep by Execute, replaced by an
		/// AmSilentException's result, or set by Muffle from the engine's answer.
		/// </summary>
		private StepResult mStepResult;

		protected ActivityRuntime()
		{
			mStepResult = StepResult.kNormalStep;
			mIsTaskAborting = false;
			mProgress = 0;
		}

		/// <summary>
		/// Subclass work for the step, called only from Execute with the parameters, a fresh binder
		/// and the session name.
		/// </summary>
		protected abstract void ExecuteStep(ExecuteArgs args);

		#region Public Properties

		public ActivityInfo Info
		{
			get { return mActivityInfo; }
			set { mActivityInfo = value; }
		}

		public ActionRuntime Action
		{
			get { return mActionRuntime; }
			set { mActionRuntime = value; }
		}

		public AmRuntime Runtime
		{
			// Reached through Action, so every member that uses Runtime or its Callback depends on
			// Action being assigned first.
			get { return Action.Runtime; }
		}

		#endregion

		#region Internal Properties

		internal Interop.AM10ActionPluginTemplate.StepResult StepResult
		{
			get { return mStepResult; }
			set { mStepResult = value; }
		}

		#endregion

		protected string GetSessionName(AmlParam p)
		{
			return Action.Info.GetSessionName(p);
		}

		/// <summary>
		/// Reads attributes declared directly on the runtime type of obj, not inherited ones, and
		/// returns null when there are none.
		/// </summary>
		private static T GetFirstAttribute<T>(object obj)
			where T: Attribute
		{
			Type type = obj.GetType();
			object[] attribs = type.GetCustomAttributes(typeof(T), false);
			if (attribs == null || attribs.Length < 1) return default(T);
			else return (T)attribs[0];
		}

		/// <summary>
		/// Any failure while querying the current Windows identity becomes a
		/// UserNotElevatedException, so callers never see the underlying error.
		/// </summary>
		private static bool IsUserAdministrator()
		{
			try
			{
				WindowsIdentity id = WindowsIdentity.GetCurrent();
				WindowsPrincipal principal = new WindowsPrincipal(id);
				return principal.IsInRole(WindowsBuiltInRole.Administrator);
			}
			catch
			{
				throw new UserNotElevatedException(R.ErrorCannotDetermineAdminStatus);
			}
		}

		/// <summary>
		/// Application.DoEvents processes queued Windows messages on the calling thread, so a long
		/// step can keep a UI responsive.
		/// </summary>
		public void PumpMessages()
		{
			Application.DoEvents ();
		}

		public bool IsCryptoAvailable { get { return true; } }

		/// <summary>
		/// Turns a wildcard pattern into an anchored, case-insensitive regex: "*" matches any run
		/// and "?" matches one character. Example: "*.txt" escapes to "\*\.txt", becomes ".*\.txt",
		/// and the result is "^.*\.txt$". A null pattern yields null.
		/// </summary>
		protected static Regex GetRegexFromExpression(string expr)
		{
			if (expr == null) return null;
			string s = Regex.Escape(expr);
			s = s.Replace(@"\*", ".*").Replace(@"\?", ".");
			return new Regex("^" + s + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		public string ApplicationDataPath
		{
			get { return Runtime.GetApplicationDataPath(); }
		}

		/// <summary>
		/// Runs the action and lets the engine decide what an AutoMateException means. The code and
		/// message go to the callback's ThrowError, whose answer is stored in StepResult. If the
		/// answer is kNormalStep, the error is swallowed and true is returned; otherwise the
		/// exception is rethrown. Stop and abort exceptions always pass through. A run that throws
		/// nothing returns false.
		/// </summary>
		public bool Muffle(System.Action a)
		{
			bool succeeded = false;
			try
			{
				a();
			}
			catch (AutoMateException e)
			{
				if (Runtime.Callback == null) throw;
				StepResult = (StepResult)Runtime.Callback.ThrowError(e.Code, e.Message);
				// Assignment inside the condition: succeeded becomes true only for kNormalStep,
				// and any other answer rethrows the original exception.
				if (!(succeeded = StepResult == StepResult.kNormalStep)) throw;
			}
			catch (AmStopException)
			{
				throw;
			}
			catch (AmAbortException)
			{
				throw;
			}
			return succeeded;
		}

		protected void Break()
		{
			Runtime.Callback.BreakLoop();
		}


		private bool mIsTaskAborting;
		/// <summary>
		/// Set only by RaiseTaskAborting and cleared by Execute. While it is true, Log, LogAsAction
		/// and the progress report stay silent.
		/// </summary>
		public bool IsTaskAborting
		{
			get { return mIsTaskAborting; }
			private set { mIsTaskAborting = value; }
		}

		/// <summary>
		/// Builds a new Settings over the callback on every read. It returns null when no callback
		/// exists.
		/// </summary>
		public Settings DefaultSettings
		{
			get
			{
				if (Runtime.Callback == null) return null;
				return new Settings(Runtime.Callback);
			}
		}

		public void RaiseTaskAborting()
		{
			IsTaskAborting = true;
			if (TaskAborting != null) TaskAborting(this, new AbortEventArgs());
		}

		/// <summary>
		/// Reset order matters: the aborting flag is cleared before Progress is set to 0, so the 0
		/// is reported to the engine. The start and end log lines choose the singular wording when
		/// the action has one activity. An exception other than AmSilentException skips the end log
		/// and propagates. Progress is still forced to 100.
		/// </summary>
		public void Execute(AmlParam p)
		{
			// Check for elevation privileges before start
			mStepResult = StepResult.kNormalStep;
			mIsTaskAborting = false;
			Progress = 0;

			// The activity instance must carry ActivityAttribute on its own type; without it
			// Execute fails before anything is logged.
			ActivityAttribute activity = GetFirstAttribute<ActivityAttribute>(Info);
			if (activity == null) throw new NullReferenceException("Missing activity information");
			ActionMetadataAttribute action = Info.Action.GetMetadata();
			ActivityMetadataAttribute step = Info.GetMetadata();

			// Steps marked Elevated refuse to run unless the current Windows user is in the
			// Administrators role.
			if ((step.Traits & ActivityTraits.Elevated) != 0)
			{
				if (!IsUserAdministrator()) throw new UserNotElevatedException();
			}

			IDataBinder db;
			ExecuteArgs args;
			if(Info.Action.IsSingleActivity)
				Log(LogType.Verbose, R.LogSingularActionStarting, action.GetResourcedProperty("TitleResource"));
			else
				Log(LogType.Verbose, R.LogActionStarting, action.GetResourcedProperty("TitleResource"), step.GetResourcedProperty("TitleResource"));
			try
			{
				// The binder is built from the same parameters and this runtime, so binding can
				// use the evaluation and variable members below.
				db = Info.CreateBinder(p,this);
				args = new ExecuteArgs
				{
					Parameters = p,
					Binder = db,
					SessionName = GetSessionName(p),
				};
				ExecuteStep(args);
				if(Info.Action.IsSingleActivity)
					Log(LogType.Verbose, R.LogSingularActionEnded, action.GetResourcedProperty("TitleResource"));
				else
					Log(LogType.Verbose, R.LogActionEnded, action.GetResourcedProperty("TitleResource"), step.GetResourcedProperty("TitleResource"));

			}
			catch (AmSilentException e)
			{
				// AmSilentException ends the step without propagating; its result becomes the step
				// result, for example the nonzero codes raised by CreateVariable or GotoLabel.
				mStepResult = e.Result;
			}
			finally
			{
				// In finally, so the engine sees completion even when the step throws.
				Progress = 100;
			}

		}

		/// <summary>
		/// The arguments are formatted into the text before evaluation, so their contents are
		/// evaluated as part of the expression too.
		/// </summary>
		public string EvaluateFormat(string format, params object[] args)
		{
			return Evaluate(string.Format(format, args));
		}

		/// <summary>
		/// Returns the value of the given variable expression from the task engine.
		/// </summary>
		public string GetAutoMateVariableValue(string expression)
		{
			// Returns the empty string for null or empty input, and echoes the expression
			// unchanged when there is no callback. Any non-empty error string from the engine is
			// thrown as EvaluationException.
			if (string.IsNullOrEmpty(expression)) return string.Empty;
			else if (Runtime.Callback == null) return expression;

			string val = expression;
			string error = Runtime.Callback.GetAutoMateVariableValue(expression, ref val);
			if(!string.IsNullOrEmpty(error)) throw new EvaluationException(error);
			return val;
		}

		/// <summary>
		/// Same fallbacks as GetAutoMateVariableValue, but failure is signalled by the callback's
		/// false return, with errMsg as the exception text.
		/// </summary>
		public string Evaluate(string expression)
		{
			if (string.IsNullOrEmpty(expression)) return string.Empty;
			else if (Runtime.Callback == null) return expression;

			string val = expression;
			string errMsg = null;
			if (!Runtime.Callback.Evaluate(expression, ref errMsg, ref val)) throw new EvaluationException(errMsg);
			return val;
		}

		/// <summary>
		/// An empty condition counts as true. Unlike Evaluate, a missing callback throws instead of
		/// falling back.
		/// </summary>
		public bool EvaluateIfExpression(string expression)
		{
			if (string.IsNullOrEmpty(expression)) return true;
			if (Runtime.Callback == null) throw new EvaluationException("Missing callback implementation"); 

			string errMsg = null;
			bool evaluatedOK = Runtime.Callback.EvaluateIfExpression(expression, ref errMsg);
			if (!string.IsNullOrEmpty(errMsg)) throw new EvaluationException(errMsg);
			return evaluatedOK;
		}

		/// <summary>
		/// Reports false when there is no callback, so ValidateVariable then throws
		/// VariableNotFoundException.
		/// </summary>
		public bool VariableExists(string variableName)
		{
			if(Runtime.Callback == null) return false;
			return Runtime.Callback.VariableExists(variableName);
		}

		/// <summary>
		/// An optional parameter that is absent yields null. A parameter that is present, even when
		/// optional, must hold a non-blank name of an existing variable, or this throws.
		/// </summary>
		public string GetVariable(AmlParam p, string name, bool required)
		{
			if (!required && !p.Has(name)) return null;
			string val = p.GetString(name);
			if (string.IsNullOrWhiteSpace(val)) throw new MissingRequiredParameterException(name);
			ValidateVariable(val);
			return val;
		}

		public void ValidateVariable(string variableName)
		{
			if (!VariableExists(variableName)) throw new VariableNotFoundException(variableName);
		}


		/// <summary>
		/// The shorter overloads default to no validation, logging the update, and no evaluation of
		/// the value.
		/// </summary>
		public void UpdateVariable(string variableName, object value)
		{
			UpdateVariable(variableName, value, false, true, false);
		}

		public void UpdateVariable(string variableName, object value, bool validate)
		{
			UpdateVariable(variableName, value, validate, true, false);
		}

		public void UpdateVariable(string variableName, object value, bool validate, bool showInLog)
		{
			UpdateVariable(variableName,	value,	validate, showInLog,	false);
		}

		/// <summary>
		/// The value is sent as its ToString text and null stays null. Any nonzero return from the
		/// engine throws VariableUpdateException.
		/// </summary>
		public void UpdateVariable(string variableName, object value, bool validate, bool showInLog, bool evaluateValue)
		{
			if(showInLog) Log(LogType.Verbose, R.LogVariableUpdating, variableName);
			if (validate) ValidateVariable(variableName);
			if (Runtime.Callback.UpdateVariable(variableName, value == null ? null : value.ToString(), evaluateValue) != 0) throw new VariableUpdateException(variableName);
		}
		
		/// <summary>
		/// The options flags are split into three booleans for the engine. A nonzero engine code
		/// becomes an AmSilentException carrying that code as the step result.
		/// </summary>
		public void CreateVariable(string name, string description, object value, VariableType varType, VariableOptions flags, bool evaluateValue)
		{
			if (Runtime.Callback == null) return;
			// Concatenating with "" turns a null value into the empty string instead of null.
			int error = Runtime.Callback.CreateVariableFromAction(name, description, "" + value, varType,
				(flags & VariableOptions.RetainValue) != 0,
				(flags & VariableOptions.CaseSensitive) != 0,
				(flags & VariableOptions.Encrypt) != 0,
				evaluateValue);
			if (error != 0) throw new AmSilentException((StepResult)error);
		}

		/// <summary>
		/// Same flag mapping and error handling as CreateVariable, with the row, column and depth
		/// sizes passed through.
		/// </summary>
		public void CreateArray(string name, string description, int rows, int columns, int depth, VariableType varType, VariableOptions flags)
		{
			if (Runtime.Callback == null) return;
			int error  = Runtime.Callback.CreateArrayFromAction(name, description, rows, columns, depth, varType,
				(flags & VariableOptions.RetainValue) != 0,
				(flags & VariableOptions.CaseSensitive) != 0,
				(flags & VariableOptions.Encrypt) != 0);
			if (error != 0) throw new AmSilentException((StepResult)error);
		}

		/// <summary>
		/// Returns quietly without a callback; a nonzero engine code becomes the step result
		/// through AmSilentException.
		/// </summary>
		public void ResizeArray(string name, int newSize)
		{
			if (Runtime.Callback == null) return;
			int err = Runtime.Callback.ReDimArrayFromAction(name, newSize);
			if (err != 0) throw new AmSilentException((StepResult)err);
		}

		/// <summary>
		/// Unlike the variable helpers, a missing callback throws here instead of returning.
		/// </summary>
		public void CreateDataset(string name, DataSet dataset)
		{
			if (Runtime.Callback == null) throw new DatasetPopulationException();
			string[] columns = new string[dataset.Columns.Count];
			// Indexed [column, row]. Example: 2 columns and 3 rows give a 2x3 array, and row 1's
			// first cell lands at values[0,1]. Null cells are sent as empty strings.
			string[,] values = new string[columns.Length, dataset.Rows.Count];

			int n = 0;
			foreach(DataSet.Column col in dataset.Columns)
				columns[n++] = col.Header;

			n = 0;
			foreach (DataSet.Row row in dataset.Rows)
			{
				int x = 0;
				foreach(object o in row.Cells)
					values[x++, n] = o == null ? string.Empty : o.ToString();
				n++;
			}
			// Engine codes are mapped to specific exceptions: 0 is success, 2 to 5 get their own
			// messages or the name-in-use exception, and anything else is reported as unknown.
			switch(Runtime.Callback.CreateDataset(name, columns, values))
			{
				case 0: break;
				default: throw new DatasetPopulationException(name, R.ErrorDataSetUnknown);
				case 2: throw new DatasetPopulationException(name, R.ErrorDataSetBadField);
				case 3: throw new DatasetPopulationException(name, R.ErrorDataSetSizeMismatch);
				case 4: throw new DatasetPopulationException(name, R.ErrorDataSetColumnDeclaration);
				case 5: throw new DatasetNameInUseException(name);
			}
		}
		
		
		#region Hack

		/// <summary>
		/// Enums and the listed types, including string, decimal and DateTime, count as leaf values
		/// declared directly as structure members.
		/// </summary>
		private static bool IsPrimitive(Type t)
		{
			if (t.IsEnum) return true;
			// http://msdn.microsoft.com/en-us/library/system.type.isprimitive.aspx
			Type[] a =
			{
				typeof(bool),
				typeof(byte),
				typeof(char),
				typeof(decimal),
				typeof(double),
				typeof(short),
				typeof(int),
				typeof(long),
				typeof(sbyte),
				typeof(float),
				typeof(string),
				typeof(ushort),
				typeof(uint),
				typeof(ulong),
				typeof(DateTime)
			};
			return Array.IndexOf(a, t) >= 0;
		}

		/// <summary>
		/// True when the type name starts with one of the listed leaf names and contains both
		/// brackets. Example: "Int32[]" and "String[,]" give true, "Int32" gives false, and an
		/// array of another class gives false.
		/// </summary>
		private static bool IsArrayType(string typeName)
		{
			bool typeMatches = false;
			bool hasBrackets = false;


			if (typeName.StartsWith("Boolean", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;
			else if (typeName.StartsWith("Byte", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;
			else if (typeName.StartsWith("Char", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;
			else if (typeName.StartsWith("Decimal", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;
			else if (typeName.StartsWith("Double", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;
			else if (typeName.StartsWith("Int16", StringComparison.InvariantCultureIgnoreCase))
				typeMatches = true;
			else if (typeName.StartsWith("Int32", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;
			else if (typeName.StartsWith("Int64", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;
			else if (typeName.StartsWith("SByte", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;
			else if (typeName.StartsWith("Single", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;
			else if (typeName.StartsWith("String", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;
			else if (typeName.StartsWith("UInt16", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;
			else if (typeName.StartsWith("UInt32", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;
			else if (typeName.StartsWith("UInt64", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;
			else if (typeName.StartsWith("DateTime", StringComparison.InvariantCultureIgnoreCase))
			   typeMatches = true;

			if (typeName.Contains("[") && typeName.Contains("]"))
				hasBrackets = true;

			return typeMatches & hasBrackets;
		}

		public void DeclareMembers(string structureName, Type type, int DimOne)
		{
			DeclareMembers(structureName, type, DimOne, 0, 0);
		}

		/// <summary>
		/// First declares the structure, or a structure array when DimOne is nonzero, with its leaf
		/// property names. Example: properties Name and Count give the list "Name,Count,". Then it
		/// recurses into each non-leaf property except arrays of leaf types.
		/// </summary>
		public void DeclareMembers(string structureName, Type type, int DimOne, int DimTwo, int DimThree)
		{
			// Declare basic variables
			if (Runtime.Callback == null) return;
			StringBuilder sb = new StringBuilder();
			foreach(PropertyInfo p in type.GetProperties())
			{
				if (IsPrimitive(p.PropertyType)) sb.Append(p.Name + ",");
			}
			if (DimOne == 0)
				Runtime.Callback.CreateStructure(structureName, sb.ToString());
			else
				Runtime.Callback.CreateStructureArray(structureName, sb.ToString(), DimOne, DimTwo, DimThree);

			// Declare complex data types
			foreach (PropertyInfo p in type.GetProperties())
			{
				if (IsPrimitive(p.PropertyType)) continue;
				if (p.PropertyType.IsArray)
				{
				   if (IsArrayType(p.PropertyType.Name))
					  continue;
				}
				// The two-argument overload declares the child as a plain structure named
				// "parent.child", whatever dimensions the parent had.
				DeclareMembers(structureName + "." + p.Name, p.PropertyType);
			}
		}

		public void DeclareMembers(string structureName, Type type, int dimOne, Dictionary<string, string> propertyNames)
		{
			DeclareMembers(structureName, type, dimOne, 0, 0, propertyNames);
		}

		/// <summary>
		/// Like the overload without propertyNames, but arrays of leaf types are also listed with a
		/// dimension suffix. Arrays of complex types are expanded through HandleComplexType.
		/// propertyNames maps a member path, with parenthesized indexes removed, to the dimension
		/// text to use.
		/// </summary>
		public void DeclareMembers(string structureName, Type type, int dimOne, int dimTwo, int dimThree, Dictionary<string, string> propertyNames)
		{
			// Declare basic variables
			if (Runtime.Callback == null) return;
			StringBuilder sb = new StringBuilder();
			string newStructureName;
			string bracketValues;
			foreach (PropertyInfo p in type.GetProperties())
			{
				if (IsPrimitive(p.PropertyType))
				{
					sb.Append(p.Name + ",");
				}
				else if(IsArrayType(p.PropertyType.Name))
				{
					// Example: structure "Rec(2)" and int[,] property Items give the key
					// "Rec.Items". Without an entry, the member is written as "Items(1,1),". An
					// entry such as "(5,3)" is appended verbatim, giving "Items(5,3),".
					sb.Append(p.Name);
					newStructureName = string.Format("{0}.{1}", structureName, p.Name);
					// Removes every "(...)" group, so all elements of an indexed parent share one
					// dictionary key.
					foreach (Match m in Regex.Matches(newStructureName, "\\((.*?)\\)"))
					{
						newStructureName = newStructureName.Replace(m.Groups[0].Value, string.Empty);
					}
					// See if the user has supplied dimension values in the declaration, otherwise set it to use '1'
					if (propertyNames!=null && propertyNames.TryGetValue(newStructureName, out bracketValues))
						{
							sb.Append(bracketValues);
						}
						else
						{
							// One "1" per array rank; a rank-3 array gets "(1,1,1)".
							var thisList = new List<string>();
							for (int i = 0; i < p.PropertyType.GetArrayRank(); i++)
							{
								thisList.Add("1");
							}    
							sb.AppendFormat("({0})", string.Join(",",thisList));
						}
					
					sb.Append(",");
				}
			}
				// The dimOne branch matches the overload without propertyNames: zero declares a
				// plain structure, otherwise a structure array.
				if (dimOne == 0)
					Runtime.Callback.CreateStructure(structureName, sb.ToString());
				else
					Runtime.Callback.CreateStructureArray(structureName, sb.ToString(), dimOne, dimTwo, dimThree);
			
			// Declare complex data types
			foreach (PropertyInfo p in type.GetProperties())
			{
				if (IsPrimitive(p.PropertyType)) continue;

				if (IsArrayType(p.PropertyType.Name))
				   continue;
				
				// A complex non-array property is declared as a child structure with no dimensions
				// of its own.
				if (!p.PropertyType.IsArray)
				{
						HandleComplexType(structureName, dimOne, dimTwo, dimThree, propertyNames, p.Name, p.PropertyType);
						continue;
				}
				
				// This is an array, so do complex types by the rank
				int rank = p.PropertyType.GetArrayRank();
				// The element type, not the array type, is declared as the child structure.
				// Defaults give size 1 in each dimension up to the rank.
				Type elType = p.PropertyType.GetElementType();
				int rows = 0, columns = 0, depths = 0;

				// Ranks above 3 are skipped because the engine call takes at most three
				// dimensions.
				if ((rank < 1) || (rank > 3))
					 continue;
				
				if (rank == 1)
				{
					rows = 1; columns = 0; depths = 0;
				}
				if (rank == 2)
				{
					rows = 1; columns = 1; depths = 0;
				}
				if (rank == 3)
				{
					rows = 1; columns = 1; depths = 1;
				}

				// The override lookup uses the same index-stripped key as the leaf-array case.
				// Example: the entry "(4, 2)" for a rank-2 array trims to "4, 2", giving rows 4
				// and columns 2. A non-numeric part makes Convert.ToInt32 throw.
				string tempNewStruct = structureName + "." + p.Name;
				string tempBrackets = string.Empty;
				// Strip bracket values. User has requested an override for these, so the string will have values;
				// so we need to remove all that information from propertyNamesTmp, and save the value
				foreach (Match m in Regex.Matches(tempNewStruct, "\\((.*?)\\)"))
				{
					tempNewStruct = tempNewStruct.Replace(m.Groups[0].Value, string.Empty);
				}

				// Check if there is a dimension specified for this item. If so, update the dimension arguments based on this information
				if (propertyNames != null && propertyNames.TryGetValue(tempNewStruct, out tempBrackets))
				{
					if (!string.IsNullOrWhiteSpace(tempBrackets))
					{
						string[] splitBrackets = tempBrackets.Trim(new[] {'(', ')'}).Split(new[] {','});

						if (splitBrackets.Length == 1)
						{
							rows = Convert.ToInt32(splitBrackets[0].Trim());
						}
						if (splitBrackets.Length == 2)
						{
							rows = Convert.ToInt32(splitBrackets[0].Trim());
							columns = Convert.ToInt32(splitBrackets[1].Trim());
						}
						if (splitBrackets.Length == 3)
						{
							rows = Convert.ToInt32(splitBrackets[0].Trim());
							columns = Convert.ToInt32(splitBrackets[1].Trim());
							depths = Convert.ToInt32(splitBrackets[2].Trim());
						}
					}
				}
				HandleComplexType(structureName, dimOne, dimTwo, dimThree, rows, columns, depths, propertyNames, p.Name, elType);
			}
		}

		private void HandleComplexType(string structureName, int dimOne, int dimTwo, int dimThree, Dictionary<string, string> propertyNames, string pInfoName, Type pInfoType)
		{
			HandleComplexType(structureName, dimOne, dimTwo, dimThree, 0, 0, 0, propertyNames, pInfoName, pInfoType);
		}

		/// <summary>
		/// Declares the child structure under every element of the parent, with 1-based indexes.
		/// When the parent is not an array, there is a single "parent.child" declaration. Example:
		/// dimOne 2 and dimTwo 3 produce six declarations from "S(1,1).P" through "S(2,3).P". rows,
		/// columns and depths become the child's own dimensions.
		/// </summary>
		private void HandleComplexType(string structureName, int dimOne, int dimTwo, int dimThree, int rows, int columns, int depths, Dictionary<string, string> propertyNames, string pInfoName, Type pInfoType)
		{
			
				// no handling of injected brackets, so we'll do the old way
			if (dimOne == 0)
			{
				// With an undimensioned parent there is one child declaration, which takes the
				// array sizes computed by the caller.
				DeclareMembers(structureName + "." + pInfoName, pInfoType, rows, columns, depths, propertyNames);
				return;
			}
			// This is a "1D" array, but not [,], or [,,]
			int i;
			if ((dimOne > 0) && (dimTwo == 0) && (dimThree == 0))
			{
				for (i = 1; i <= dimOne; i++)
					DeclareMembers(string.Format("{0}({1}).{2}", structureName, i, pInfoName), pInfoType, rows, columns, depths, propertyNames);
			}
			// This is a "2D" array, but not [,,]
			if ((dimOne > 0) && (dimTwo > 0) && (dimThree == 0))
			{
				// The inner loops multiply out, so declaration count grows as dimOne times dimTwo
				// times dimThree.
				for (i = 1; i <= dimOne; i++)
				{
					for (int j = 1; j <= dimTwo; j++)
					{
						DeclareMembers(string.Format("{0}({1},{2}).{3}", structureName, i, j, pInfoName), pInfoType, rows, columns, depths, propertyNames);
					}
				}
			}
			// This is a "3D" array
			if ((dimOne > 0) && (dimTwo > 0) && (dimThree > 0))
			{
				for (i = 1; i <= dimOne; i++)
				{
					for (int j = 1; j <= dimTwo; j++)
					{
						for (int k = 1; k <= dimThree; k++)
							DeclareMembers(string.Format("{0}({1},{2},{3}).{4}", structureName, i, j, k, pInfoName), pInfoType, rows, columns, depths, propertyNames);
					}
				}
			}
		}

		/// <summary>
		/// Declares a single, undimensioned structure.
		/// </summary>
		public void DeclareMembers(string structureName, Type type)
		{
			DeclareMembers(structureName, type, 0);
		}
		#endregion

		/// <summary>
		/// Both overloads return quietly without a callback; a nonzero engine code becomes the step
		/// result through AmSilentException.
		/// </summary>
		public void ReturnFromFunction()
		{
			if (Runtime.Callback == null) return;
			int error = Runtime.Callback.ReturnFromTaskFunction();
			if (error != 0) throw new AmSilentException((StepResult)error);
		}

		public void ReturnFromFunction(string expression, bool isVariableName)
		{
			if (Runtime.Callback == null) return;
			int error = Runtime.Callback.ReturnFromTaskFunctionWithExpression(expression, isVariableName);
			if (error != 0) throw new AmSilentException((StepResult)error);
		}

		/// <summary>
		/// For GotoLabel and GotoStep the engine reports success as 1, not 0; any other value
		/// becomes the step result.
		/// </summary>
		public void GotoLabel(string label)
		{
			if (Runtime.Callback == null) return;
			int error = Runtime.Callback.GotoLabel(label);
			if (error != 1) throw new AmSilentException((StepResult)error);
		}

		public void GotoStep(int stepNumber)
		{
			if (Runtime.Callback == null) return;
			int error = Runtime.Callback.GotoStep(stepNumber);
			if (error != 1) throw new AmSilentException((StepResult)error);
		}


		public string GetManagedTaskId(string taskName)
		{
			if (Runtime.Callback == null) return null;
			return Runtime.Callback.GetManagedTaskIdByName(taskName);
		}



		public void StartTask(string filename, string password)
		{
			if (!File.Exists(filename)) throw new CannotStartTaskException(filename);
			// The file must exist locally before the engine is asked. On failure, the name of the
			// task that actually failed and its error number come back through the ref arguments.
			string taskWithError = default(string);
			int errNum = default(int);

			if (Runtime.Callback.StartSubtaskUsingFile(filename, password, ref taskWithError, ref errNum) != 0)
				throw new SubtaskFailedException(filename, taskWithError, errNum);
		}

		/// <summary>
		/// Without a callback the subtask is silently not started. A failure reports
		/// managedTaskName together with the engine's failing task and error number.
		/// </summary>
		public void StartSubtask(string managedTaskId, string managedTaskName, string password)
		{
			if (Runtime.Callback == null) return;
			string taskWithError = default(string);
			int errNum = default(int);
			int error = Runtime.Callback.StartSubtaskUsingId(managedTaskId, password, ref taskWithError, ref errNum);
			if (error != 0) throw new SubtaskFailedException(managedTaskName, taskWithError, errNum);
		}

		/// <summary>
		/// A nonzero engine code becomes the step result through AmSilentException.
		/// </summary>
		public void StopTask(StopMode mode, string errorText, int errorCode)
		{
			if (Runtime.Callback == null) return;
			int error = Runtime.Callback.StopTaskExecution(mode, errorText, errorCode);
			if (error != 0) throw new AmSilentException((StepResult)error);
		}

		public void WriteToWindowsEventLog(string format, object[] args)
		{
			WriteToWindowsEventLog(LogType.Information, format, args);
		}

		public void WriteToWindowsEventLog(string message)
		{
			WriteToWindowsEventLog(LogType.Information, message);
		}

		public void WriteToWindowsEventLog(LogType type, string format, object[] args)
		{
			WriteToWindowsEventLog(type, string.Format(format, args));
		}

		/// <summary>
		/// Maps Error to level 0 and Warning to level 1; every other type, including Information,
		/// uses 2.
		/// </summary>
		public void WriteToWindowsEventLog(LogType type, string message)
		{
			int typeLogLevel = 2;
			if (type == LogType.Error) typeLogLevel = 0;
			else if (type == LogType.Warning) typeLogLevel = 1;
			
			Runtime.Callback.WriteToWindowsEventLog(message, typeLogLevel);
		}

		/// <summary>
		/// A call with only a message string binds to Log(string), so text containing braces is not
		/// passed to string.Format.
		/// </summary>
		public void Log(string format, params object[] parameters)
		{
			Log(LogType.Verbose, string.Format(format, parameters));
		}

		public void Log(string message)
		{
			Log(LogType.Verbose,message);
		}

		public void Log(LogType type, string format, params object[] parameters)
		{
			Log(type, string.Format(format, parameters));
		}

		/// <summary>
		/// Dropped while the task is aborting or when there is no callback. Types other than
		/// Information, Warning and Error go to the verbose log.
		/// </summary>
		public void Log(LogType type, string message)
		{
			if (IsTaskAborting) return;
			if (Runtime.Callback != null)
			{
				switch (type)
				{
					case LogType.Information:
						Runtime.Callback.LogInfoMessage(message);
						break;
					case LogType.Warning:
						Runtime.Callback.LogWarningMessage(message);
						break;
					case LogType.Error:
						Runtime.Callback.LogErrorMessage(message);
						break;
					default:
						Runtime.Callback.LogVerboseMessage(message);
						break;
				}
			}
		}

		/// <summary>
		/// Same mapping and suppression as Log, but the message is recorded as if it were an action
		/// in the engine's log.
		/// </summary>
		public void LogAsAction(LogType type, string message)
		{
			if (IsTaskAborting) return;
			if (Runtime.Callback != null)
			{
				switch (type)
				{
					case LogType.Information:
						Runtime.Callback.LogMessageAsAction(message, AutoMateLogMsgType_t.amDiagInfo);
						break;
					case LogType.Warning:
						Runtime.Callback.LogMessageAsAction(message, AutoMateLogMsgType_t.amDiagWarning);
						break;
					case LogType.Error:
						Runtime.Callback.LogMessageAsAction(message, AutoMateLogMsgType_t.amDiagError);
						break;
					default:
						Runtime.Callback.LogMessageAsAction(message, AutoMateLogMsgType_t.amDiagVerbose);
						break;
				}
			}
		}

		private int mProgress;
		public int Progress
		{
			get { return mProgress; }
			set 
			{
				// Clamped to 0..100 before storing; for example 150 stores 100 and -5 stores 0.
				// The engine is not told while the task is aborting.
				mProgress = Math.Max(0, Math.Min(100, value));
				if (Runtime.Callback != null && !IsTaskAborting) Runtime.Callback.UpdateProgress(mProgress);
			}
		}

		#region Encryption

		/// <summary>
		/// Uses the passphrase of the owning action.
		/// </summary>
		public string Decrypt(string encrypted)
		{
			return Decrypt(encrypted, Info.Action.CryptPassphrase);
		}

		/// <summary>
		/// When the engine says the text is not encrypted, the input is returned unchanged. A COM
		/// error with the code PlainTextContainsBadExpression and an SEHException each map to their
		/// own DecryptionException message.
		/// </summary>
		public string Decrypt(string encrypted, string passphrase)
		{
			if (Runtime.Callback == null) throw new DecryptionException();
			string value = string.Empty;
			try
			{
				if (!Runtime.Callback.DecryptParameter(encrypted, ref value, passphrase)) return encrypted;
			}
			catch (COMException c)
			{
				if(c.ErrorCode == unchecked((int)PlainTextContainsBadExpression)) throw new DecryptionException(R.ErrorPlainTextContainsBadExpression);
				throw new DecryptionException();
			}
			catch (SEHException)
			{
				throw new DecryptionException(R.ErrorDecryptedValueNotExpression);
			}
			return value;
		}

		/// <summary>
		/// Uses the passphrase of the owning action.
		/// </summary>
		public bool IsEncrypted(string str)
		{
			return IsEncrypted(str, Info.Action.CryptPassphrase);
		}

		/// <summary>
		/// Reuses DecryptParameter only for its boolean answer and discards the decrypted text.
		/// Errors are handled as in Decrypt.
		/// </summary>
		public bool IsEncrypted(string encrypted, string passphrase)
		{
			if (Runtime.Callback == null) throw new DecryptionException();
			string value = null;
			try
			{
				return Runtime.Callback.DecryptParameter(encrypted, ref value, passphrase);
			}
			catch (COMException c)
			{
				if (c.ErrorCode == unchecked((int)PlainTextContainsBadExpression)) throw new DecryptionException(R.ErrorPlainTextContainsBadExpression);
				throw new DecryptionException();
			}
			catch (SEHException)
			{
				throw new DecryptionException(R.ErrorDecryptedValueNotExpression);
			}
		}

		/// <summary>
		/// Uses the passphrase of the owning action.
		/// </summary>
		public string Encrypt(string decrypted)
		{
			return Encrypt(decrypted, Info.Action.CryptPassphrase);
		}

		/// <summary>
		/// A false return from the engine throws EncryptionException instead of returning an empty
		/// string.
		/// </summary>
		public string Encrypt(string decrypted, string passphrase)
		{
			if (Runtime.Callback == null) throw new EncryptionException();
			string value = string.Empty;
			bool result = Runtime.Callback.EncryptParameter(decrypted, passphrase, ref value);
			if (!result)
			{
				throw new EncryptionException();
			}
			return value;
		}
		#endregion

		/// <summary>
		/// Returns quietly without a callback; a nonzero engine code becomes the step result
		/// through AmSilentException.
		/// </summary>
		public void ShutdownTaskService(bool EndRunningTasks)
		{
			if (Runtime.Callback == null) return;
			int error = Runtime.Callback.ShutdownTaskService(EndRunningTasks);
			if (error != 0) throw new AmSilentException((StepResult)error);
		}

		#region Compatibility

		/// <summary>
		/// Compatibility is switched off in finally, even if the action throws. It is set back to
		/// false rather than to an earlier state, so a nested call turns it off when the inner call
		/// ends.
		/// </summary>
		public void RunInCompatibilityMode(System.Action a)
		{
			if (Runtime.Callback != null) Runtime.Callback.Force87Compat(true);
			try
			{
				a();
			}
			finally
			{
				if (Runtime.Callback != null) Runtime.Callback.Force87Compat(false);
			}
		}

		#endregion
	}
}
