/*
 * Walks an indexable byte list by position so parsers can clone a position, measure the distance
 * between two positions and copy runs of bytes from the current one. Steps stop at the last
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dordavo.ASP2.Library
{
    public sealed class Iterator<T> where T : IList<byte>
    {
        public Iterator(T data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            this.Data = data;
            this.CurrentIndex = 0;
        }
        public byte Current => this.Data[this.CurrentIndex];
        public int CurrentIndex { get; private set; }
        public T Data { get; }
        public static int Distance(Iterator<T> it1, Iterator<T> it2)
        {
            return Math.Abs(it1.CurrentIndex - it2.CurrentIndex);
        }

        /// <summary>
        /// The copy is shallow: the clone shares Data but moves its own index independently.
        /// </summary>
        public Iterator<T> Clone()
        {
            return (Iterator<T>)this.MemberwiseClone();
        }

        public int Distance(Iterator<T> otherIt)
        {
            return Distance(this, otherIt);
        }

        public bool MoveNext()
        {
            if (this.CurrentIndex < (this.Data.Count - 1))
            {
                ++this.CurrentIndex;
                return true;
            }
            return false;
        }
        /// <summary>
        /// The index is clamped to the last element or to zero. With five elements at index 3, a
        /// step of 4 lands on 4 and a step of -10 lands on 0.
        /// </summary>
        public void MoveNextBy(int step)
        {
            this.CurrentIndex += step;
            if (!(this.CurrentIndex < this.Data.Count))
            {
                this.CurrentIndex = this.Data.Count - 1;
            }
            else if (this.CurrentIndex < 0)
            {
                this.CurrentIndex = 0;
            }
        }

        /// <summary>
        /// Returns fewer than count bytes when the list ends first.
        /// </summary>
        public byte[] GetElements(int count)
        {
            return this.Data.Skip(this.CurrentIndex).Take(count).ToArray();
        }

        public void Reset()
        {
            this.CurrentIndex = 0;
        }
    }

}
