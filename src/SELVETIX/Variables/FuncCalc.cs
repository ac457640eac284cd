using System;
using System.Collections;
using System.Globalization;

namespace SELVETIX.Variables
{
    /// <summary>
    /// Вычислитель формулы, заданной пользователем.
    /// В формуле: числа (дробная часть через точку или запятую), данные объекта D1, D2, ...
    /// (номера как в списке "Данные для вычислений"), скобки, операции + - * /,
    /// логические операции для дискретных данных: ! (НЕ), &amp; (И), | (ИЛИ).
    /// Логическая операция считает ненулевое значение истиной и даёт 1 или 0.
    /// Приоритет по убыванию: унарные - и !, затем * /, затем + -, затем &amp;, затем |.
    /// </summary>
    public class FuncCalc
    {
        /// <summary>
        /// Текст формулы
        /// </summary>
        public string Function = "0";
        /// <summary>
        /// Описание ошибки последнего вычисления (пусто, если ошибки нет)
        /// </summary>
        public string LastError = "";
        /// <summary>
        /// Значения данных D1, D2, ... (данные, которым нет значения, считаются равными 0)
        /// </summary>
        private ArrayList Param = new ArrayList();

        private string text;
        private int pos;

        /// <summary>
        /// Ошибка разбора формулы
        /// </summary>
        private class FormulaException : Exception
        {
            public FormulaException(string message) : base(message) { }
        }

        /// <summary>
        /// Очистка значений данных
        /// </summary>
        public void ClrParam()
        {
            Param.Clear();
        }

        /// <summary>
        /// Вычисление формулы. При ошибке err = true, LastError - её описание, результат 0.
        /// </summary>
        public double GetFuncResult(out bool err)
        {
            text = Function == null ? "" : Function;
            pos = 0;
            try
            {
                double res = Or();
                SkipSpaces();
                if (pos < text.Length)
                {
                    char c = text[pos];
                    if (c == ')') Fail("Лишняя закрывающая скобка");
                    if (char.IsLetterOrDigit(c) || c == '_' || c == '(') Fail("Пропущена операция");
                    Fail("Недопустимый символ '" + c + "'");
                }
                err = false;
                LastError = "";
                return res;
            }
            catch (FormulaException ex)
            {
                err = true;
                LastError = ex.Message;
                return 0;
            }
        }

        private void Fail(string message)
        {
            throw new FormulaException(message + " (позиция " + (pos + 1).ToString() + ")");
        }

        private void SkipSpaces()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
        }

        /// <summary>
        /// Следующий символ, если это одна из операций ops (иначе '\0')
        /// </summary>
        private char NextOp(string ops)
        {
            SkipSpaces();
            if (pos < text.Length && ops.IndexOf(text[pos]) >= 0) return text[pos++];
            return '\0';
        }

        private double Or()
        {
            double a = And();
            while (NextOp("|") != '\0')
            {
                double b = And();
                a = (a != 0 || b != 0) ? 1 : 0;
            }
            return a;
        }

        private double And()
        {
            double a = Sum();
            while (NextOp("&") != '\0')
            {
                double b = Sum();
                a = (a != 0 && b != 0) ? 1 : 0;
            }
            return a;
        }

        private double Sum()
        {
            double a = Product();
            char op;
            while ((op = NextOp("+-")) != '\0')
            {
                double b = Product();
                a = op == '+' ? a + b : a - b;
            }
            return a;
        }

        private double Product()
        {
            double a = Unary();
            char op;
            while ((op = NextOp("*/")) != '\0')
            {
                double b = Unary();
                a = op == '*' ? a * b : a / b;
            }
            return a;
        }

        private double Unary()
        {
            char op = NextOp("-!");
            if (op == '-') return -Unary();
            if (op == '!') return Unary() == 0 ? 1 : 0;
            return Operand();
        }

        private double Operand()
        {
            SkipSpaces();
            if (pos >= text.Length) Fail("Пропущен операнд");
            char c = text[pos];
            int start = pos;
            if (c == '(')
            {
                pos++;
                double v = Or();
                SkipSpaces();
                if (pos >= text.Length || text[pos] != ')') Fail("Не закрыта скобка");
                pos++;
                return v;
            }
            if (char.IsDigit(c))
            {
                while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.' || text[pos] == ',')) pos++;
                double num;
                if (!double.TryParse(text.Substring(start, pos - start).Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out num))
                {
                    pos = start;
                    Fail("Неверное число");
                }
                return num;
            }
            if (char.IsLetter(c) || c == '_')
            {
                while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_')) pos++;
                string name = text.Substring(start, pos - start);
                int n;
                // Данные объекта: D1, D2, ...
                if (name.Length > 1 && name[0] == 'D' && int.TryParse(name.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out n) && n > 0)
                    return n <= Param.Count ? Convert.ToDouble(Param[n - 1]) : 0;
                pos = start;
                Fail("Неизвестное имя \"" + name + "\"");
            }
            if (c == ')' || "+*/&|".IndexOf(c) >= 0) Fail("Пропущен операнд");
            Fail("Недопустимый символ '" + c + "'");
            return 0;
        }
    }
}
