/*
 * Holds a library's name, string id and DAI data-source set, all settable, plus a numeric
 * libraryId that nothing here assigns, so NHB reads 0 in this class. WI always reads true and its
 * setter ignores the value.
 */
using A;

namespace Symbian
{
    internal class Library : CAI
    {
        protected string name;
        protected string id;
        protected int libraryId;
        protected DAI dataSources;

        public Library()
        {
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares the same dataSources object
        /// and a change made to that set through one library shows in the other.
        /// </summary>
        public virtual object LG()
        {
            Library library = MemberwiseClone() as Library;
            return library;
        }

        public string BE
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string UI
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public DAI VI
        {
            get
            {
                return dataSources;
            }
            set
            {
                dataSources = value;
            }
        }

        public int NHB
        {
            get
            {
                return libraryId;
            }
        }

        public bool WI
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
    }
}
