/*
 * Tracks every constructed device in a shared list so they can all be disposed together. It also
 * holds a lazily created SOAP client that is dropped by Dispose and rebuilt on next use.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Базовый класс устройств программы
    /// </summary>
    public class CommonDevice : IDisposable
    {
        private static readonly List<CommonDevice> devices = new List<CommonDevice>();

        protected CommonDevice()
        {
            lock (devices)
                devices.Add(this);
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Освобождение всех устройств
        /// </summary>
        public static void DisposeAll()
        {
            CommonDevice[] all;
            lock (devices)
            {
                // The snapshot is taken and the list cleared under the lock, while the Dispose
                // calls run outside it. Device code therefore never executes while the lock is
                // held.
                all = devices.ToArray();
                devices.Clear();
            }
            foreach (CommonDevice device in all)
                device.Dispose();
        }
    }

    /// <summary>
    /// Соединение с сервером
    /// </summary>
    public static class ConnectionManager
    {
        private static ServerConnection connection;

        /// <summary>
        /// SOAP-клиент сервера
        /// </summary>
        public static SoapHttpClientProtocol Connection
        {
            get { return connection ?? (connection = new ServerConnection()); }
        }

        /// <summary>
        /// Закрытие соединения
        /// </summary>
        public static void Dispose()
        {
            if (connection != null)
                connection.Dispose();
            // Resetting the field makes the next Connection access create a fresh client.
            connection = null;
        }

        [WebServiceBinding]
        private class ServerConnection : SoapHttpClientProtocol
        {
        }
    }
}
