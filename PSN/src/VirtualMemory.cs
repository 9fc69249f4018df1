/*
 * Holds the objects allocated in one memory area, with a global flag and a save level that starts
 * at 1. Shrink drops the newest objects from the end.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace PSN
{
    public class VirtualMemory
    {
        bool global;
        List<object> objects = new List<object>();

        int savelevel = 1;

        public VirtualMemory(bool global) => this.global = global;

        public int Size => objects.Count;

        public int Capacity => objects.Capacity;

        public bool Global => global;

        public void Add(ICloneable obj) => objects.Add(obj);

        public int SaveLevel
        {
            get => savelevel;
            set => savelevel = value;
        }

        public void Shrink(int newsize)
        {
            while (objects.Count > newsize)
                objects.RemoveAt(objects.Count-1);
        }

        public object this[int idx] => objects[idx];

        /// <summary>
        /// Arrays of TAny and Hashtables are cloned shallowly, so a later restore brings back their
        /// element lists, while the elements themselves and all other objects are shared.
        /// </summary>
        public List<object> DataCopy()
        {
            List<object> membackup = new List<object>();
            foreach (object obj in objects)
            {
                TAny[] ary = obj as TAny[];
                if (ary != null)
                    membackup.Add(ary.Clone());
                else
                {
                    Hashtable dict = obj as Hashtable;
                    if (dict != null)
                        membackup.Add(dict.Clone());
                    else
                        membackup.Add(obj);
                }
            }
            return membackup;
        }

        /// <summary>
        /// Adopts the given list itself, not a copy.
        /// </summary>
        public void DataRestore(List<object> data) => objects = data;
    }
}
