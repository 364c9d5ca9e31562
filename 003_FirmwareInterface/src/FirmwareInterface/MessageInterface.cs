using System;
using System.Collections.Generic;
using System.Threading;
using OpenNETCF.Threading;


namespace FirmwareInterface
{
    // Stellt eine gemeinsame Klasse zwischen den verschiedenen Schnittstellen zur Verfügung.
    public class MessageInterface
    {
        private Queue<Message> rxQueue = new Queue<Message>();
        private Queue<Message> txQueue = new Queue<Message>();
        protected OpenNETCF.Threading.EventWaitHandle rxEvent = new OpenNETCF.Threading.EventWaitHandle(false, OpenNETCF.Threading.EventResetMode.AutoReset);
        protected OpenNETCF.Threading.EventWaitHandle txEvent = new OpenNETCF.Threading.EventWaitHandle(false, OpenNETCF.Threading.EventResetMode.AutoReset);

        /// <summary>
        /// Lässt die Klasse warten, bis eine Nachricht empfangen wird.
        /// </summary>
        public OpenNETCF.Threading.EventWaitHandle ReceiveEvent
        {
            get { return rxEvent; }
        }

        // Synchronisierte Ereignisse, damit ein Client auf eintreffende Nachrichtendaten reagieren kann.
        #region Ereignisse
        private DataTrafficEventHandler eventHandlerIn;
        private DataTrafficEventHandler eventHandlerOut;

        /// <summary>
        /// Wird ausgelöst, falls Nachrichtendaten eintreffen.
        /// </summary>
        public event DataTrafficEventHandler TrafficIn
        {
            // Synchronized locks on the instance, so add and remove on both events serialize with
            // each other.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { eventHandlerIn += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { eventHandlerIn -= value; }
        }

        /// <summary>
        /// Wird ausgelöst, falls Nachrichtendaten gesendet werden.
        /// </summary>
        public event DataTrafficEventHandler TrafficOut
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { eventHandlerOut += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { eventHandlerOut -= value; }
        }
        #endregion


        /// <summary>
        /// Sendet die gewünschte Nachricht.
        /// </summary>
        /// <param name="message">Die zu sendende Nachricht.</param>
        public virtual void Send(Message message)
        {
            // Virtuell, Implementierungen in abgeleiteten Klassen...
        }


        /// <summary>
        /// Stellt eine Nachricht in die Sende-Warteschlange.
        /// </summary>
        /// <param name="message">Die Nachricht.</param>
        public void Queue(Message message)
        {
            // The lock only guards the queue; the event is set outside it so the transmit thread
            // is never woken while the lock is still held.
            lock (txQueue)
            {
                txQueue.Enqueue(message);
            }

            // txEvent is auto-reset, so several Queue calls before the thread wakes collapse into
            // one signal; the consumer must drain the queue in a loop rather than take one message
            // per signal.
            txEvent.Set();
        }

        /// <summary>
        /// Solange die Warteschlange nicht leer ist, wird die nächste Nachricht herausgenommen..
        /// </summary>
        /// <returns>Die nächste Nachricht oder null.</returns>
        public Message TryDequeue()
        {
            // Returns null instead of throwing on an empty queue, so callers can poll until null
            // without a separate Count check that could race with another thread.
            lock (txQueue)
            {
                if (txQueue.Count == 0)
                {
                    return null;
                }
                return txQueue.Dequeue();
            }
        }

        /// <summary>
        /// Die Methode versucht, eine Nachricht aus der Empfangswarteschlange zu holen.
        /// </summary>
        /// <returns>Die Nachricht.</returns>
        public Message TryReceiveDequeue()
        {
            // Same contract as TryDequeue but for received messages; null means nothing is
            // waiting, not an error.
            lock (rxQueue)
            {
                if (rxQueue.Count == 0)
                {
                    return null;
                }
                return rxQueue.Dequeue();
            }
        }

        /// <summary>
        /// Empfängt eine Nachricht. Die Nachricht wird in die Empfangswarteschlange einsortiert.
        /// </summary>
        /// <param name="message">Die empfangene Nachricht.</param>
        protected void Receive(Message message)
        {
            // Called from the serial receive thread; consumers take messages through
            // TryReceiveDequeue under the same lock.
            lock (rxQueue)
            {
                rxQueue.Enqueue(message);
            }

            // rxEvent is auto-reset and fires once per Set, so a waiter woken by ReceiveEvent
            // should keep calling TryReceiveDequeue until it returns null.
            rxEvent.Set();
        }


        // Steuert den Zustand der Schnittstelle.
        #region Steuern
        /// <summary>
        /// Öffnet die Schnittstelle.
        /// </summary>
        public virtual void Open()
        {
            // Virtuell, Implementierungen in abgeleiteten Klassen...
        }

        /// <summary>
        /// Schließt die Schnittstelle.
        /// </summary>
        public virtual void Close()
        {
            // Virtuell, Implementierungen in abgeleiteten Klassen...
        }

        /// <summary>
        /// Setzt die Schnttstelle auf den Normalzustand zurück.
        /// </summary>
        public virtual void Reset()
        {
            // Virtuell, Implementierungen in abgeleiteten Klassen...
        }

        /// <summary>
        /// Startet die Schnittstelle mit gewünschtem Bitmuster.
        /// </summary>
        /// <param name="mode">Bitmuster, z. B. 0x55.</param>
        public virtual void Reset(int mode)
        {
            // Virtuell, Implementierungen in abgeleiteten Klassen...
        }
        #endregion

        /// <summary>
        /// Reagiert auf eintreffende Nachrichtendaten.
        /// </summary>
        /// <param name="data">Die Nachrichtendaten.</param>
        protected void OnTrafficIn(string data)
        {
            // The handler runs on the thread that raised the traffic, the serial receive thread
            // for incoming data.
            if (eventHandlerIn != null)
            {
                eventHandlerIn(this, new DataTrafficEventArgs(data));
            }
        }

        /// <summary>
        /// Reagiert auf gesendete Nachrichtendaten.
        /// </summary>
        /// <param name="data">Die Nachrichtendaten.</param>
        protected void OnTrafficOut(string data)
        {
            // Raised on the transmit thread, before the data is written to the port.
            if (eventHandlerOut != null)
            {
                eventHandlerOut(this, new DataTrafficEventArgs(data));
            }
        }
    }


    /// <summary>
    /// Stellt Ereignis-Argumente zur Verfügung, falls Nachrichtendaten eintreffen
    /// oder gesendet werden.
    /// </summary>
    public class DataTrafficEventArgs : EventArgs
    {
        /// <summary>
        /// Die Nachrichtendaten.
        /// </summary>
        public string Data
        {
            get;
            private set;
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="data">Die Nachrichtendaten.</param>
        public DataTrafficEventArgs(string data)
        {
            Data = data;
        }
    }
}
