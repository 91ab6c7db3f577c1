using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Alnotor.CompactForms
{
    /// <summary>
    /// Стек экранов программы
    /// </summary>
    public static class FormStack
    {
        private static readonly List<Form> stack = new List<Form>();

        /// <summary>
        /// Владелец всех экранов
        /// </summary>
        public static Form OwnerForm { get; set; }

        /// <summary>
        /// Экран закрыт и убран из стека (sender - этот экран)
        /// </summary>
        public static event EventHandler Closed;

        /// <summary>
        /// Значения, которые экраны передают друг другу по имени
        /// </summary>
        public static Hashtable Session { get; } = new Hashtable();

        /// <summary>
        /// Число открытых экранов
        /// </summary>
        public static int StackCount
        {
            get { return stack.Count; }
        }

        /// <summary>
        /// Создание и показ экрана
        /// </summary>
        public static Form Show(Type formType)
        {
            return Show(formType, true);
        }

        /// <summary>
        /// Создание экрана; скрытый экран получает окно, чтобы мог закрыться сам
        /// </summary>
        public static Form Show(Type formType, bool visible)
        {
            Form form = (Form)Activator.CreateInstance(formType);
            form.Owner = OwnerForm;
            form.FormClosed += delegate
            {
                stack.Remove(form);
                if (Closed != null)
                    Closed(form, EventArgs.Empty);
            };
            stack.Add(form);
            if (visible)
                form.Show();
            else
                form.Handle.ToString();
            return form;
        }
    }
}
