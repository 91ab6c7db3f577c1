using System.Collections.Generic;
using System.Xml;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Окружение клиента: пользователи, группы и операции из Environment.xml
    /// </summary>
    public static class Environment
    {
        /// <summary>
        /// Пользователи всех групп
        /// </summary>
        public static UserCollection Users { get; private set; } = new UserCollection();

        /// <summary>
        /// Операции окружения
        /// </summary>
        public static OperationCollection Operations { get; private set; } = new OperationCollection();

        /// <summary>
        /// Обработчик начала работы
        /// </summary>
        public static Operation OnStartHandler { get; private set; }

        /// <summary>
        /// Обработчик завершения работы
        /// </summary>
        public static Operation OnExitHandler { get; private set; }

        /// <summary>
        /// Загрузка окружения из файла
        /// </summary>
        public static void Load(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            XmlElement root = document.DocumentElement;

            OperationCollection operations = new OperationCollection();
            foreach (XmlElement element in root.GetElementsByTagName("Operation"))
                operations.Add(new Operation(element));

            UserCollection users = new UserCollection();
            foreach (XmlElement element in root.GetElementsByTagName("Group"))
            {
                UserGroup group = new UserGroup(element);
                foreach (XmlElement userElement in element.GetElementsByTagName("User"))
                    users.Add(new User(userElement, group));
            }

            Operations = operations;
            Users = users;
            OnStartHandler = operations.FindByName(root.GetAttribute("OnStartHandlerName"));
            OnExitHandler = operations.FindByName(root.GetAttribute("OnExitHandlerName"));
        }
    }

    /// <summary>
    /// Группа пользователей
    /// </summary>
    public class UserGroup
    {
        internal UserGroup(XmlElement element)
        {
            OnStartHandlerName = element.GetAttribute("OnStartHandlerName");
            DocumentTypes = new List<string>();
            foreach (XmlElement type in element.GetElementsByTagName("DocumentType"))
                DocumentTypes.Add(type.GetAttribute("Name"));
        }

        /// <summary>
        /// Операция, выполняемая после входа пользователя группы
        /// </summary>
        public string OnStartHandlerName { get; private set; }

        /// <summary>
        /// Типы документов группы
        /// </summary>
        public List<string> DocumentTypes { get; private set; }
    }

    /// <summary>
    /// Пользователь
    /// </summary>
    public class User
    {
        internal User(XmlElement element, UserGroup group)
        {
            Id = element.GetAttribute("Id");
            Name = element.GetAttribute("Name");
            Password = element.GetAttribute("Password");
            Group = group;
            Warehouses = new List<WarehouseInfo>();
            foreach (XmlElement warehouse in element.GetElementsByTagName("Warehouse"))
                Warehouses.Add(new WarehouseInfo(warehouse.GetAttribute("Name")));
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// MD5 пароля или пустая строка
        /// </summary>
        public string Password { get; private set; }

        public UserGroup Group { get; private set; }

        /// <summary>
        /// Склады, доступные пользователю
        /// </summary>
        public List<WarehouseInfo> Warehouses { get; private set; }
    }

    /// <summary>
    /// Склад
    /// </summary>
    public class WarehouseInfo
    {
        internal WarehouseInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Список пользователей
    /// </summary>
    public class UserCollection : List<User>
    {
        /// <summary>
        /// Пользователь с данным Id, null если его нет
        /// </summary>
        public User FindById(string id)
        {
            return Find(u => u.Id == id);
        }

        /// <summary>
        /// Пользователи с данным хешем пароля
        /// </summary>
        public UserCollection FindByPassword(string hash)
        {
            UserCollection found = new UserCollection();
            found.AddRange(FindAll(u => u.Password == hash));
            return found;
        }
    }

    /// <summary>
    /// Операция: последовательность действий
    /// </summary>
    public class Operation
    {
        internal Operation(XmlElement element)
        {
            Name = element.GetAttribute("Name");
            Actions = new List<Action>();
            foreach (XmlElement action in element.GetElementsByTagName("Action"))
                Actions.Add(new Action(action.GetAttribute("Text"), action.GetAttribute("Interactive") == "true"));
        }

        public string Name { get; private set; }

        public List<Action> Actions { get; private set; }

        /// <summary>
        /// Операция, из которой запущена данная
        /// </summary>
        public Operation ParentActivity { get; set; }
    }

    /// <summary>
    /// Действие операции
    /// </summary>
    public class Action
    {
        internal Action(string text, bool interactive)
        {
            Text = text;
            Interactive = interactive;
        }

        public string Text { get; private set; }

        /// <summary>
        /// Действие ждёт пользователя
        /// </summary>
        public bool Interactive { get; private set; }
    }

    /// <summary>
    /// Список операций
    /// </summary>
    public class OperationCollection : List<Operation>
    {
        /// <summary>
        /// Операция с данным именем, null если её нет
        /// </summary>
        public Operation FindByName(string name)
        {
            return Find(o => o.Name == name);
        }
    }
}
