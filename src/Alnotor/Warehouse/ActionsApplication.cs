using System;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Состояние выполнения операции
    /// </summary>
    public enum ApplicationState
    {
        PausedByUserEnter,
        Finished
    }

    /// <summary>
    /// Описание остановки операции
    /// </summary>
    public class ActionEventArgs : EventArgs
    {
        public ActionEventArgs(string message, ApplicationState state)
        {
            Message = message;
            State = state;
        }

        public string Message { get; private set; }

        public ApplicationState State { get; private set; }
    }

    /// <summary>
    /// Выполнение операции: её действия по порядку
    /// </summary>
    public class ActionsApplication
    {
        private readonly Operation operation;
        private int next;

        public ActionsApplication(Operation operation)
        {
            this.operation = operation;
        }

        /// <summary>
        /// Выполняемая сейчас операция, null если её нет
        /// </summary>
        public static ActionsApplication Current { get; private set; }

        public bool Working { get; private set; }

        /// <summary>
        /// Выполнение остановлено
        /// </summary>
        public event EventHandler<ActionEventArgs> Stopped;

        /// <summary>
        /// Начало выполнения; возвращает интерактивное действие, которое ждёт пользователя
        /// </summary>
        public Action Start()
        {
            lock (this)
            {
                Working = true;
                Current = this;
            }
            return Continue();
        }

        /// <summary>
        /// Продолжение после интерактивного действия; null, когда выполнение закончено
        /// </summary>
        public Action Continue()
        {
            while (Working && next < operation.Actions.Count)
            {
                Action action = operation.Actions[next++];
                if (action.Interactive)
                    return action;
                Log.Write(action.Text);
            }
            Stop(new ActionEventArgs("", ApplicationState.Finished));
            return null;
        }

        /// <summary>
        /// Остановка выполнения (из любого потока)
        /// </summary>
        public void Stop(ActionEventArgs e)
        {
            lock (this)
            {
                if (!Working)
                    return;
                Working = false;
                if (Current == this)
                    Current = null;
            }
            if (Stopped != null)
                Stopped(this, e);
        }
    }
}
