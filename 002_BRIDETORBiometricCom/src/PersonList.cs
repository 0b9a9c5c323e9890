using System.Collections.Generic;

namespace BRIDETOR.BiometricCom
{
    /// <summary>
    /// Persons of one terminal block of the transfer file, in file order.
    /// </summary>
    public class PersonList
    {
        private List<PersonDef> personList;

        public PersonList()
        {
            personList = new List<PersonDef>();
        }

        public PersonDef this[int idx]
        {
            get { return personList[idx]; }
        }

        public int Count
        {
            get { return personList.Count; }
        }

        public void Add(PersonDef person)
        {
            personList.Add(person);
        }

        public bool ContainsPerson(int id)
        {
            foreach (var person in personList)
            {
                if (person.id == id)
                {
                    return true;
                }
            }

            return false;
        }

        public bool ContainsCard(string card)
        {
            return GetPersonByCard(card) != null;
        }

        /// <summary>
        /// The first person holding the card, or null when nobody holds it.
        /// </summary>
        public PersonDef GetPersonByCard(string card)
        {
            foreach (var person in personList)
            {
                if (person.CardNumber == card)
                {
                    return person;
                }
            }

            return null;
        }
    }
}
