/*
 * Checks FuncCalc formulas. Valid formulas give their value with err false and an empty LastError.
 * Invalid ones give 0, set err and make LastError start with the expected message.
 */
using SELVETIX.Variables;
using Xunit;

namespace SELVETIX.Tests
{
	public class FuncCalcTests
	{
		// Данные объекта, которым не передано значение, считаются нулём
		[Theory]
		[InlineData("0", 0)]
		[InlineData("(2+3)*4 - 10/4", 17.5)]
		[InlineData("-1,5 + D1*D12", -1.5)]
		[InlineData("!D1 & (D2 | 1)", 1)]
		public void GoodFormulaIsComputed(string formula, double result)
		{
			FuncCalc f = new FuncCalc();
			f.Function = formula;
			bool err;
			// Worked cases: (2+3)*4 - 10/4 = 20 - 2.5 = 17.5; "-1,5" takes the comma as the
			// decimal point and D1*D12 is 0, so the result is -1.5; !D1 is 1 and (D2 | 1) is 1, so
			// the result is 1.
			Assert.Equal(result, f.GetFuncResult(out err));
			Assert.False(err);
			Assert.Equal("", f.LastError);
		}

		[Theory]
		[InlineData("D1 + X1", "Неизвестное имя \"X1\"")]
		[InlineData("D0", "Неизвестное имя \"D0\"")]
		[InlineData("(D1 + 2", "Не закрыта скобка")]
		[InlineData("D1 + 2)", "Лишняя закрывающая скобка")]
		[InlineData("D1 * ", "Пропущен операнд")]
		[InlineData("D1 D2", "Пропущена операция")]
		[InlineData("D1;2", "Недопустимый символ ';'")]
		[InlineData("1.2.3", "Неверное число")]
		public void WrongFormulaSetsError(string formula, string error)
		{
			FuncCalc f = new FuncCalc();
			f.Function = formula;
			bool err;
			Assert.Equal(0, f.GetFuncResult(out err));
			Assert.True(err);
			// StartsWith lets the message carry more text after the expected part; D0 is rejected
			// while D12 in the formulas above is accepted.
			Assert.StartsWith(error, f.LastError);
		}
	}
}
