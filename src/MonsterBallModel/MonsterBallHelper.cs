using System;

using NetworkedCombatEngine;
using AStar;
using System.Xml;

namespace MonsterBallModel
{	
    /// <summary>
    /// Класс, содержащий вспомогательные функции общего типа.
    /// </summary>
	public static class MonsterBallHelper
	{
		/// <summary> Константа для задания числа сегментов (точек+0.1) 
        /// для равнопромежуточного распределения сохраненных в конфигурации
        /// параметров произвольного числа величин между заданными границами.
        /// </summary>
		public static readonly int POINTS = 1002;
		/// <summary> Нижний предел вероятности выбора сегмента при генерации
        /// равнопромежуточных параметров.
        /// </summary>
		public static readonly float START_WEIGHT = 0.1f;
		/// <summary> Верхний предел вероятности выбора сегмента при генерации
        /// равнопромежуточных параметров.
        /// </summary>
		public static readonly float END_WEIGHT = 0.4f;
		
		private static AStar.AStar astar = new AStar.AStar();
		public static AStar.AStar Astar { get { return MonsterBallHelper.astar; } }
		
        /// <summary>
        /// Нахождение равнопромежуточных значений параметров.
        /// </summary>
		public static float[] GetRandomValues(int n, float sum, float min, float max) {
            System.Random random = new System.Random();
            float[] values = new float[n];          // массив результата
            float[] prob = new float[n];            // массив вероятностей
            for(int i = 0; i < n; i++) {
                values[i] = min;                    // в каждой переменной - минимум
                prob[i] = Convert.ToSingle(random.NextDouble()) * (END_WEIGHT - START_WEIGHT) + START_WEIGHT;
            }
            
            float rest = sum;                       // оставшаяся сумма
            float step = sum / POINTS;              // размер сегмента по вероятности
            bool anyBelowMax = false;               // хотя бы одна перемнная меньше максимума
            while (rest > step) {
                anyBelowMax = false;
                for (int i = 0; i < n; i++) {
                    if (values[i] <= max - step) {
                        anyBelowMax = true;         // нашлась хотя бы одна перемнная меньше максимума
                        if (Convert.ToSingle(random.NextDouble()) < prob[i])
						{
                            values[i] += step;          // увеличиваем переменную
                            rest -= step;               // уменьшаем оставшуюся сумму
                        }
                    }
                }
                if (anyBelowMax == false) {
                    break;
                }
            }
            return values;
		}
		
	}
}
