/*
 * Builds a thermocouple converter from pipe-separated text such as "TC-K|ITS-90". The first field
 * picks the thermocouple type and the second field picks the temperature scale. For TC-AuPt, TC-R,
 * TC-S and TC-B, fields three to six carry four coefficients. CreateTC(string) checks the field
 * count and the coefficients, then dispatches by type to a per-type helper. Most helpers construct
 * one converter per scale and pass them to the scale selector, which returns the one matching the
 * scale text.
 */
using System;
using System.Linq;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses;
using Velsarix.Projects.Temperature.TC.Interfaces;
using Velsarix.Projects.Temperature.TC.Utils;

namespace Velsarix.Projects.Temperature.TC.Factories
{
	internal static class ITCConverterFactory
	{
		/// <summary>
		/// Scale names are matched exactly and case-sensitively against the second field, so
		/// "its-90" is not recognized.
		/// </summary>
		private const string ITS90 = "ITS-90";
		private const string IPTS68 = "IPTS-68";
		private const string GOST = "GOST";

		internal static ITCConverter CreateTC(string tc)
		{
			string[] param = tc.Split('|');
			// Accepted counts are 1 (type only), 2 (type and scale), 3 (third field not read), and
			// 6 or 7 (coefficients in fields three to six, with a seventh field not read).
			if (param.Length != 1 && param.Length != 2 && param.Length != 3 && param.Length != 6 && param.Length != 7) { throw new ArgumentException("wrong_number_of_parameters"); }
			string type = param[0];
			// The second field is taken as the scale only when it does not start with a digit;
			// otherwise the scale stays empty. An empty second field gives an empty scale.
			string scale = param.Length > 1 && !Char.IsNumber(param[1].FirstOrDefault()) ? param[1] : string.Empty;
			// Starts as four zeros, so types given without coefficient fields receive {0, 0, 0,
			// 0}.
			double[] coefficients = new double[4];
			// Example: "TC-R|0|0|1|2|3" has six fields. Its scale is empty because "0" starts with
			// a digit, and its coefficients become {0, 1, 2, 3}. CreateTCR then throws
			// unkown_temperature_scale.
			if (param.Length == 6 || param.Length == 7)
			{
				if (type != "TC-AuPt" && type != "TC-R" && type != "TC-S" && type != "TC-B") { throw new ArgumentException("invalid_std_tc"); }
				// Example: "TC-S|ITS-90|0|0.1|0.2|0.3" yields coefficients {0, 0.1, 0.2, 0.3}.
				CommonFunctions.TryParse(param[2], out coefficients[0]);
				CommonFunctions.TryParse(param[3], out coefficients[1]);
				CommonFunctions.TryParse(param[4], out coefficients[2]);
				CommonFunctions.TryParse(param[5], out coefficients[3]);
			}
			// The first coefficient must be exactly zero. For example, "TC-R|ITS-90|1|2|3|4"
			// throws c0_must_be_zero.
			if (coefficients[0] != 0.0) { throw new ArgumentException("c0_must_be_zero"); }

			// The type match is exact and case-sensitive. An empty scale reaches the helpers and,
			// except for TC-L, TC-AuPt and TC-U, ends in the unknown-scale exception.
			switch (type)
			{
				case "TC-J": { return CreateTCJ(scale); }
				case "TC-K": { return CreateTCK(scale); }
				case "TC-T": { return CreateTCT(scale); }
				case "TC-E": { return CreateTCE(scale); }
				case "TC-R": { return CreateTCR(scale, coefficients); }
				case "TC-S": { return CreateTCS(scale, coefficients); }
				case "TC-B": { return CreateTCB(scale, coefficients); }
				case "TC-N": { return CreateTCN(scale); }
				case "TC-C": { return CreateTCC(scale); }
				case "TC-AuPt": { return CreateTCAuPt(scale, coefficients); }
				case "TC-L": { return CreateTCL(scale); }
				case "TC-U": { return CreateTCU(scale); }
				case "TC-A1": { return CreateTCA1(scale, coefficients); }
				case "TC-A2": { return CreateTCA2(scale); }
				case "TC-A3": { return CreateTCA3(scale); }
				case "TC-M": { return CreateTCM(scale); }
				default: { throw new ArgumentException("unkown_tc_type"); }
			}
		}

		/// <summary>
		/// The caller has already constructed all three converters before this picks one. A null
		/// argument marks a scale the type does not provide, and selecting that scale returns null
		/// instead of throwing.
		/// </summary>
		private static ITCConverter CreateTC(string scale, ITCConverter its90Converter, ITCConverter ipts68Converter, ITCConverter gostConverter)
		{
			switch (scale)
			{
				case IPTS68:
				{
					return ipts68Converter;
				}
				case ITS90:
				{
					return its90Converter;
				}
				case GOST:
				{
					return gostConverter;
				}
				default:
				{
					throw new ArgumentException("unkown_temperature_scale");
				}
			}
		}

		private static ITCConverter CreateTCJ(string scale)
		{
			return CreateTC(scale, new TCJ_ITS90(), new TCJ_IPTS68(), new TCJ_GOST());
		}

		private static ITCConverter CreateTCK(string scale)
		{
			return CreateTC(scale, new TCK_ITS90(), new TCK_IPTS68(), new TCK_GOST());
		}

		private static ITCConverter CreateTCT(string scale)
		{
			return CreateTC(scale, new TCT_ITS90(), new TCT_IPTS68(), new TCT_GOST());
		}

		private static ITCConverter CreateTCE(string scale)
		{
			return CreateTC(scale, new TCE_ITS90(), new TCE_IPTS68(), new TCE_GOST());
		}

		private static ITCConverter CreateTCR(string scale, double[] coefficients)
		{
			return CreateTC(scale, new TCR_ITS90(coefficients), new TCR_IPTS68(coefficients), new TCR_GOST(coefficients));
		}

		private static ITCConverter CreateTCS(string scale, double[] coefficients)
		{
			return CreateTC(scale, new TCS_ITS90(coefficients), new TCS_IPTS68(coefficients), new TCS_GOST(coefficients));
		}

		private static ITCConverter CreateTCB(string scale, double[] coefficients)
		{
			return CreateTC(scale, new TCB_ITS90(coefficients), new TCB_IPTS68(coefficients), new TCB_GOST(coefficients));
		}

		private static ITCConverter CreateTCN(string scale)
		{
			return CreateTC(scale, new TCN_ITS90(), new TCN_IPTS68(), new TCN_GOST());
		}

		private static ITCConverter CreateTCC(string scale)
		{
			return CreateTC(scale, new TCC_ITS90(), new TCC_IPTS68(), null);
		}

		/// <summary>
		/// The scale text is not read, so any scale yields the ITS-90 variant.
		/// </summary>
		private static ITCConverter CreateTCAuPt(string scale, double[] coefficients)
		{
			return new TCAuPt_ITS90(coefficients);
		}

		/// <summary>
		/// An empty scale selects the IPTS-68 variant and "GOST" selects the GOST variant. Any
		/// other scale, including "ITS-90", returns null.
		/// </summary>
		private static ITCConverter CreateTCL(string scale)
		{
			if (scale == string.Empty) return new TCL_IPTS68();
			else if (scale == GOST) return new TCL_GOST();
			else return null;
		}

		/// <summary>
		/// The scale text is not read, so any scale yields the IPTS-68 variant.
		/// </summary>
		private static ITCConverter CreateTCU(string scale)
		{
			return new TCU_IPTS68();
		}

		private static ITCConverter CreateTCA1(string scale, double[] coefficients)
		{
			return CreateTC(scale, null, null, new TCA1_GOST());
		}

		private static ITCConverter CreateTCA2(string scale)
		{
			return CreateTC(scale, null, null, new TCA2_GOST());
		}

		private static ITCConverter CreateTCA3(string scale)
		{
			return CreateTC(scale, null, null, new TCA3_GOST());
		}

		private static ITCConverter CreateTCM(string scale)
		{
			return CreateTC(scale, null, null, new TCM_GOST());
		}
	}
}
