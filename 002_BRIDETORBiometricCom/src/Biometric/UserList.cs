/*
 * Wraps a list of User objects with an indexer, count, removal and lookup by Id; the Add overloads
 * take only the two concrete user kinds.
 */
using System.Collections;
using System.Collections.Generic;

namespace BRIDETOR.BiometricCom.Biometric
{
    public class UserList : IEnumerable
    {
        private List<User> userList;

        public UserList()
        {
            userList = new List<User>();
        }

        public User this[int idx]
        {
            get { return userList[idx]; }
        }

        public int Count
        {
            get { return userList.Count; }
        }

        public void Add(ZkemKeeperUser user)
        {
            userList.Add(user);
        }

        public void Add(AcpPullUser user)
        {
            userList.Add(user);
        }

        public void RemoveAt(int idx)
        {
            userList.RemoveAt(idx);
        }

        /// <summary>
        /// Linear scan that returns the first user whose Id matches, or null when none does; with
        /// duplicate Ids the earlier-added entry wins.
        /// </summary>
        public User GetUserById(int userId)
        {
            foreach (var user in userList)
            {
                if (user.Id == userId)
                {
                    return user;
                }
            }

            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return userList.GetEnumerator();
        }
    }
}
