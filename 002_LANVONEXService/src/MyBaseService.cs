/*
 * Implements IBase by turning an age into a Person whose right flag depends on age.
 */
using LANVONEX.Interface;

namespace LANVONEX.Service
{
    public class MyBaseService : IBase
    {
        public Person AccessRight(int age)
        {
            // The comparison is strict, so age 27 gets right 0 and age 28 gets right 1.
            if (age > 27)
                return new Person { name = "管理员", age = age, right = 1};
            return new Person {name = "学生/员工", age = age, right = 0};
        }
    }
}
